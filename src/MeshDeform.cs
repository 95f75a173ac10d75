using UnityEngine;

public class MeshDeform : MonoBehaviour {

	public MeshFilter meshFilter;			//メッシュフィルター 
	Mesh bodyMesh;						//ボディー用モデルのメッシュ
	private Vector3[] meshPoints;				//メッシュの各点の座標を格納する配列

	/// <summary>
	/// Impacts with relative speed under 10 leave the mesh untouched.
	/// </summary>
	void OnCollisionEnter(Collision col) {						//衝突時に呼ばれる
		if(col.relativeVelocity.magnitude<10){
		
			Debug.Log("Crash SpeedLow:"+col.relativeVelocity.magnitude);
			return;
		}
		foreach(ContactPoint contact in col.contacts) {		//衝突の各点について
			Debug.Log("碰撞:"+col.gameObject.name+"------------"+contact.point.ToString()+"  speed:"+col.relativeVelocity.magnitude);	//衝突点の座標をデバッグログに表示
			// The radius and force scale with impact speed. At speed 30 the radius is 0.6 and the
			// force about 0.33, which MeshCrash caps at 0.15.
			MeshCrash( contact.point, col.relativeVelocity.magnitude/50,col.relativeVelocity.magnitude/90);	//メッシュ破壊処理の呼出し 
		}
	}

	void Awake () {	//開始時に呼ばれる
		// Reading .mesh gives this renderer its own mesh copy, so dents do not spread to other
		// cars using the same model.
		bodyMesh = meshFilter.mesh;								//ボディー用メッシュを取得 
		// The vertex array is cached once, so successive dents add up on the same array.
		meshPoints = bodyMesh.vertices;								//ボディー用メッシュの頂点座標を取得 
	}

	void MeshCrash( Vector3 crashPoint , float crashRadius , float crashForce ) {	//メッシュ破壊処理
		// The radius is capped at 0.8 and the force at 0.15, which bounds how much a single
		// contact can deform the body.
		crashRadius = crashRadius>0.8f?0.8f:crashRadius;
		crashForce = crashForce>0.15f?0.15f:crashForce;
		                                                            //引数 crashPoint（ぶつかった座標） crashRadius（衝突半径） crashForce（衝突力）
		Vector3 point = Vector3.zero;							//座標を一時保管する変数
		float distance = 0;								//距離を一時保管する変数

		for(int i=0 ; i<bodyMesh.vertexCount ; i++) {					//ボディーメッシュの頂点数文実行 
			// Vertices are compared in world space because contact points are in world space.
			point = base.transform.TransformPoint(meshPoints[i]);			//ボディーメッシュのローカル座標をworld座標に変換
			distance = Vector3.Magnitude(point - crashPoint);			//ぶつかった座標とボディーメッシュ頂点までの距離を測定 

			if(distance >= crashRadius) {	//衝突範囲外にある頂点であれば 
				continue;	//次の処理へ 
			}
			// Each vertex moves toward the local origin by force × (1 - distance / radius). The push
			// is greatest at the impact point and fades to zero at the edge of the radius.
			meshPoints[i] = meshPoints[i] + (-meshPoints[i].normalized * crashForce * (1 - distance/crashRadius));			//頂点座標の再計算 

		}
		bodyMesh.vertices = meshPoints;									//ボディーメッシュに頂点座標を設定 
		bodyMesh.RecalculateNormals();									//ボディーメッシュの法線を再計算 
	}
}
