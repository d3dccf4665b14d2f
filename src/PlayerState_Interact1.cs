public class PlayerState_Interact1 : PlayerState_PlayOnce
{
    protected override string AnimationName => "Interact1";
}
