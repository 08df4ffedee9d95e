/// <summary>Move action ids: MOVE is action 1 (move), JOYMOVE the joystick-move state.</summary>
public class MoveAction
{
    public const int MOVE = 1;
    public const int JOYMOVE = 4;
}
