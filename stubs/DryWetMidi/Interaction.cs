// Replacement for DryWetMidi (Melanchall.DryWetMidi), written for this project: notes, tempo map and tick-to-seconds conversion.
using System.Collections.Generic;
using Melanchall.DryWetMidi.Core;

namespace Melanchall.DryWetMidi.Interaction
{
    public enum NoteName { C, CSharp, D, DSharp, E, F, FSharp, G, GSharp, A, ASharp, B }

    public class Note
    {
        public long Time { get; set; }
        public long EndTime { get; set; }
        public int NoteNumber { get; set; }
        public NoteName NoteName => (NoteName)(NoteNumber % 12);
    }

    public class TempoMap
    {
        internal int Division;
        internal List<(long Tick, int Tempo)> Changes;

        internal double ToSeconds(long ticks)
        {
            double us = 0;
            long prev = 0;
            int tempo = 500000; // µs per quarter note until the first Set Tempo
            foreach (var c in Changes)
            {
                if (c.Tick >= ticks) break;
                us += (double)(c.Tick - prev) * tempo;
                prev = c.Tick;
                tempo = c.Tempo;
            }
            return (us + (double)(ticks - prev) * tempo) / Division / 1e6;
        }
    }

    public class MetricTimeSpan
    {
        public double TotalSeconds { get; }
        public MetricTimeSpan(double totalSeconds) { TotalSeconds = totalSeconds; }
    }

    public static class NotesManagingUtilities
    {
        public static List<Note> GetNotes(this MidiFile file) => new List<Note>(file.Notes);
    }

    public static class TempoMapManagingUtilities
    {
        public static TempoMap GetTempoMap(this MidiFile file) => file.Map;
    }

    public static class TimeConverter
    {
        // Only MetricTimeSpan is supported.
        public static T ConvertTo<T>(this long time, TempoMap tempoMap) => (T)(object)new MetricTimeSpan(tempoMap.ToSeconds(time));
    }
}
