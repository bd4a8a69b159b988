// Stands in for NGUI (UIWidget, UILabel, UISprite, UITexture): the plainest working stand-in. Widgets
// hold what the scripts set; nothing is drawn (the host prints the labels).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public float fillAmount = 1f;
    public Texture2D mainTexture;
}
