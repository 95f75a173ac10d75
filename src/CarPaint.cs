using System.Xml.Serialization;
using UnityEngine;
public class CarPaint : MonoBehaviour
{ 

	public int materialIndex ;//材料下标
	public Renderer[] bodyRenderAry = new Renderer[1];//车的body渲染
	public CarEntity carEntity;
	// Use this for initialization
	void Start () {
		PaintColor();
	}
		
	/// <summary>
	/// 改变车的物理颜色（和贴图相关）
	/// Change the color of the car Painting  other Texture 
	/// </summary>
	private void PaintColor(){
	
		// The path is built from the car model's name in CarManager and the paint index; if no
		// asset exists there, Resources.Load returns null and every body renderer gets a null
		// material.
		Material targetMaterial  = Resources.Load <Material>("Material/CarPaint/"+CarManager.GetInstance().carDic[carEntity.id].name+"/Paint"+ carEntity.colorIndex);
		

		for (int i = 0 ; i< bodyRenderAry.Length; i++) {

			// Assigning .material gives each renderer its own material instance, so the shared
			// asset is left unchanged.
			bodyRenderAry [i].material = targetMaterial;
		
		}

	}
	

}
