// Replacement for DryWetMidi (Melanchall.DryWetMidi), written for this project: reads Standard MIDI Files (format 0/1) into notes and tempo changes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Melanchall.DryWetMidi.Interaction;

namespace Melanchall.DryWetMidi.Core
{
    public class MidiFile
    {
        internal List<Note> Notes = new List<Note>();
        internal TempoMap Map;

        public static MidiFile Read(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] d = ms.ToArray();
            int p = 0, division = 480;
            int U(int n) { int v = 0; while (n-- > 0) v = v << 8 | d[p++]; return v; }
            int V() { int v = 0, b; do { b = d[p++]; v = v << 7 | b & 0x7F; } while (b >= 0x80); return v; }
            var f = new MidiFile();
            var tempos = new List<(long, int)>();
            while (p + 8 <= d.Length)
            {
                string id = Encoding.ASCII.GetString(d, p, 4);
                p += 4;
                int end = U(4);
                end += p;
                if (id == "MThd") { p += 4; division = U(2); }
                else if (id == "MTrk")
                {
                    long t = 0;
                    int status = 0;
                    var open = new Dictionary<int, Queue<Note>>();
                    while (p < end)
                    {
                        t += V();
                        int b = d[p];
                        if (b >= 0x80) { p++; if (b < 0xF0) status = b; }
                        else b = status; // running status: this byte is already data
                        if (b == 0xFF)
                        {
                            int type = d[p++], len = V();
                            if (type == 0x51) tempos.Add((t, d[p] << 16 | d[p + 1] << 8 | d[p + 2]));
                            p += len;
                        }
                        else if (b == 0xF0 || b == 0xF7) { int len = V(); p += len; }
                        else
                        {
                            int k = b & 0xF0, a = d[p++], v = k == 0xC0 || k == 0xD0 ? 0 : d[p++];
                            int key = (b & 15) << 7 | a;
                            if (k == 0x90 && v > 0)
                            {
                                if (!open.TryGetValue(key, out var q)) open[key] = q = new Queue<Note>();
                                q.Enqueue(new Note { Time = t, NoteNumber = a });
                            }
                            else if ((k == 0x80 || k == 0x90) && open.TryGetValue(key, out var q) && q.Count > 0)
                            {
                                var n = q.Dequeue();
                                n.EndTime = t;
                                f.Notes.Add(n);
                            }
                        }
                    }
                }
                p = end;
            }
            f.Notes = f.Notes.OrderBy(n => n.Time).ThenBy(n => n.NoteNumber).ToList();
            f.Map = new TempoMap { Division = division, Changes = tempos.OrderBy(c => c.Item1).ToList() };
            return f;
        }
    }
}
