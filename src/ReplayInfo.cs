/// <summary>
/// One recorded pose: world position and rotation of a car or wheel.
/// </summary>
public class ReplayInfo
{
    public float _posx;
    public float _posy;
    public float _posz;
    public float _quaterx;
    public float _quatery;
    public float _quaterz;
    public float _quaterw;
}
