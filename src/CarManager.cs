using System.Collections.Generic;
using System.Xml;
using UnityEngine;
/// <summary>
/// Car data read from the XML resource, keyed by the id attribute.
/// </summary>
public class CarManager
{
	private static CarManager instance = new CarManager ();

	
	public Dictionary<int, Car> carDic = new Dictionary<int, Car> ();


	
	public static CarManager GetInstance ()
	{
		return instance;
	}

	public void ReadCarsXML ()
	{
		// Runs once; later calls return while the dictionary holds entries.
		if (carDic.Count > 0) {
			return;
		}
		XmlDocument xmlDoc1 = new XmlDocument ();
		xmlDoc1.LoadXml (Resources.Load ("XML/Cars").ToString ());
		XmlNodeList xmlNodes = xmlDoc1.SelectSingleNode ("CarList").ChildNodes;
		foreach (XmlElement xn1 in xmlNodes) {
			Debug.Log ("CarManager_Init xmlData");
			Car car = new Car();
			

				// Unknown element names are ignored; number fields throw on bad text.
				foreach (XmlElement xn2 in xn1){
					switch(xn2.Name){
					case "Name":
						car.name=xn2.InnerText;
						break;
					case "Price":
						car.price=int.Parse(xn2.InnerText);
						break;
					case "Level":
						car.level=int.Parse(xn2.InnerText);
						break;
					case "Desc":
						car.desc=xn2.InnerText;
						break;
					case "ResourcePath":
						car.resourcePath=xn2.InnerText;
						break;
					case "HousePower":
						car.horsePower=int.Parse(xn2.InnerText);
						break;
					case "Weight":
						car.weight=int.Parse(xn2.InnerText);
						break;
					case "MaxSpeed":
						car.maxSpeed=int.Parse(xn2.InnerText);
						break;
					case "AccelerationTime":
						car.accelerationTime=double.Parse(xn2.InnerText, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "DriveForm":
						car.driveForm=int.Parse(xn2.InnerText);
						break;


					}

				}

			car.id=int.Parse(xn1.GetAttribute("id"));
			// A repeated id throws on Add, leaving the cars read before it in the dictionary.
			carDic.Add(car.id,car);

		}

	}

}
