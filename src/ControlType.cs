/// <summary>
/// Three control options as enum values: Acc is 0, Joy 1, KeyBoard 2, following declaration order.
/// </summary>
public enum ControlType
{
    Acc,
    Joy,
    KeyBoard
}
