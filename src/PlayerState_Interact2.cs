public class PlayerState_Interact2 : PlayerState_PlayOnce
{
    protected override string AnimationName => "Interact2";
}
