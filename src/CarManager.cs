/*
 * Loads car definitions once from the "XML/Cars" text resource into a shared dictionary keyed by
 * each car's id attribute. ReadCarsXML returns at once if the dictionary already holds any entry.
 * Otherwise it turns each child of CarList into a Car, matching child element names to fields.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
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
		if (carDic.Count > 0) {
			return;
		}
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.LoadXml (Resources.Load ("XML/Cars").ToString ());
		XmlNodeList xmlNodes = xmlDoc.SelectSingleNode ("CarList").ChildNodes;
		// The explicit XmlElement cast means every child of CarList must be an element.
		foreach (XmlElement carNode in xmlNodes) {
			Debug.Log ("CarManager_Init xmlData");
			Car car = new Car();
			

				foreach (XmlElement fieldNode in carNode){
					// Unknown element names are skipped. Integers parse with the current culture,
					// while AccelerationTime uses the invariant culture so "2.5" reads as 2.5 in
					// any locale.
					switch(fieldNode.Name){
					case "Name":
						car.name=fieldNode.InnerText;
						break;
					case "Price":
						car.price=int.Parse(fieldNode.InnerText);
						break;
					case "Level":
						car.level=int.Parse(fieldNode.InnerText);
						break;
					case "Desc":
						car.desc=fieldNode.InnerText;
						break;
					case "ResourcePath":
						car.resourcePath=fieldNode.InnerText;
						break;
					case "HousePower":
						car.horsePower=int.Parse(fieldNode.InnerText);
						break;
					case "Weight":
						car.weight=int.Parse(fieldNode.InnerText);
						break;
					case "MaxSpeed":
						car.maxSpeed=int.Parse(fieldNode.InnerText);
						break;
					case "AccelerationTime":
						car.accelerationTime=double.Parse(fieldNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
						break;
					case "DriveForm":
						car.driveForm=int.Parse(fieldNode.InnerText);
						break;


					}

				}

			car.id=int.Parse(carNode.GetAttribute("id"));
			// Add throws on a repeated id, so each car's id attribute must be distinct.
			carDic.Add(car.id,car);

		}

	}

}
