/// <summary>
/// Plain data holder for one car: identity, price, level, texts, resource path and performance
/// numbers.
/// </summary>
public class Car
{
    public int id;
    public string name;
    public int price;
    public int level;
    public string desc;
    public string resourcePath;
    public int horsePower;
    public int weight;
    public int maxSpeed;
    public double accelerationTime;
    public int driveForm;
}
