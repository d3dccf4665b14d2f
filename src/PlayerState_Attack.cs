public class PlayerState_Attack : PlayerState_PlayOnce
{
    protected override string AnimationName => "Attack";
}
