/*
 * Keeps a car's starting slot and entity data, and holds two setup routines: one builds a
 * projected shadow that follows the car, the other loads the body paint. The shadow setup ties a
 * shadow camera, a render texture, a material and a layer together. All of them are picked from
 * startPos, so each slot's shadow stays separate.
 */
using System.Xml.Serialization;
using UnityEngine;
public class CarProperty : MonoBehaviour
{ 
	public int startPos;
	

	public CarEntity carEntity;
	// Use this for initialization
	void Start () {
	}

	private void CreateShadow(){

		if (GameObject.FindGameObjectWithTag("Track").transform.FindChild("SUN") != null)
		{
			Transform lightTrans = GameObject.FindGameObjectWithTag("Track").transform.FindChild("SUN");//太阳的transform
			GameObject DS = Instantiate(Resources.Load<GameObject>("Shadow/DynamicShadow"), transform.position, transform.rotation) as GameObject;//태양그림자가 생성될 위치
			DS.transform.LookAt(lightTrans);//태양이 있는 방향을 향한다
			DS.GetComponent<PositionFellow>().target = transform;//그림자의 위치와 차량의 위치를 일치시킨다

			RenderTexture newRenderTexture = new RenderTexture(256, 256, 1);
			Material newShadowMat = Resources.Load<Material>("Material/DynamicShadowMaterial" + startPos);
			newShadowMat.SetTexture("_ShadowTex", newRenderTexture);
			DS.transform.FindChild("ShadowCamera").gameObject.GetComponent<Camera>().targetTexture = newRenderTexture;

			for (int i = 0; i < transform.FindChild("MainBody").FindChild("ShadowObj").childCount; i++)
				transform.FindChild("MainBody").FindChild("ShadowObj").GetChild(i).gameObject.layer = 14 + startPos;
			// Layer and mask both come from startPos. For slot 2, the car's ShadowObj children go
			// on layer 16, and the mask 1 << 16 makes the camera render only them.
			DS.transform.FindChild("ShadowCamera").gameObject.GetComponent<Camera>().cullingMask = (1 << 14+startPos);
			DS.transform.FindChild("DynamicShadow").gameObject.GetComponent<Projector>().material = newShadowMat;
		}	
	}
		
	/// <summary>
	/// 改变车的物理颜色（和贴图相关）
	/// Change the color of the car Painting  other Texture 
	/// </summary>
	private void PaintColor(){
		
		Debug.Log("Material/CarPaint/"+CarManager.GetInstance().carDic[carEntity.id].name+"/CarPaint"+ carEntity.colorIndex);
		// The path joins the car's name from CarManager with colorIndex, so colorIndex 3 loads the
		// CarPaint3 material for that car.
		Material targetMaterial  = Resources.Load <Material>("Material/CarPaint/"+CarManager.GetInstance().carDic[carEntity.id].name+"/CarPaint"+ carEntity.colorIndex);
		transform.FindChild("MainBody").FindChild("Body").gameObject.GetComponent<Renderer>().material = targetMaterial;

	}
}
