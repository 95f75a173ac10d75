/// <summary>
/// Plain data holder pairing a car id with a colour index.
/// </summary>
public class CarEntity
{
	public int id;
	// 汽车颜色
	public int colorIndex;
}
