// Stand-in for the NGUI interface kit: plain widget holders with the members the game uses; nothing is drawn.
using UnityEngine;

public class UIRoot : MonoBehaviour { }

public class UILabel : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
}

public class UI2DSprite : MonoBehaviour
{
    public Sprite sprite2D;
    public Color color = Color.white;
}

public class UITexture : MonoBehaviour
{
    public float alpha = 1;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1;
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200;

    /// <summary>Lays the children out in a row, cellWidth apart.</summary>
    public void Reposition()
    {
        for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).localPosition = new Vector3(i * cellWidth, 0, 0);
    }
}

public class TweenScale : MonoBehaviour
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    public float duration = 1;
    float elapsed;

    /// <summary>While enabled, scales its object from `from` to `to` and back over `duration`.</summary>
    void Update()
    {
        elapsed += Time.deltaTime;
        float phase = (elapsed / duration) % 2;
        transform.localScale = Vector3.Lerp(from, to, phase <= 1 ? phase : 2 - phase);
    }
}
