/*
 * Each frame, GlowScript pulses the material's "_Emission" color between the two colors of the
 * style matching GlowStyle. In zoom mode it repeatedly shrinks the object from ZoomScale times its
 * base scale down to the base scale, then holds there.
 */
using UnityEngine;

[System.Serializable]
public class GlowColor
{
	public CardTintStyle style;
	public Color color1;
	public Color color2;
}

public class GlowScript : MonoBehaviour
{
	public float GlowTimingOffset;
	public CardTintStyle GlowStyle;
	public GlowColor[] Styles;

	public bool ZoomMode;

	public float PingPongTime = 1.0f;
	public float ZoomTime = 1.0f;
	public float ZoomStayTime = 3.0f;
	public float ZoomScale = 2.0f;
	public Vector3 ZoomScaleFrom = Vector3.one;

	// Use this for initialization
	void Start ()
	{
		GlowTimingOffset = 0;
	}
	
	/// <summary>
	/// Styles must be non-empty; an unmatched style falls back to the first entry.
	/// </summary>
	GlowColor FindGlow(CardTintStyle style)
	{
		foreach (GlowColor glow in Styles)
		{
			if (glow.style == style)
				return glow;
		}
		return Styles[0];
	}

	// Update is called once per frame
	void Update () {
		GlowColor g =  FindGlow(GlowStyle);
		// With PingPongTime 1, ppt rises from 0 to 1 over one second and falls back over the next.
		float ppt = Mathf.PingPong(Time.time + GlowTimingOffset, PingPongTime)/PingPongTime;
		Color c = Color.Lerp(g.color1, g.color2, ppt); // note could be sin instead
		(GetComponent<Renderer>().material).SetColor("_Emission",c );
		
		if (ZoomMode)
		{
			// With ZoomTime 1 and ZoomStayTime 3, each cycle lasts 4 s: at 0 the scale is 2x, at
			// 0.5 it is 1.5x, at 1 it is 1x, then it holds 3 s.
			ppt = Mathf.Repeat (Time.time, ZoomTime + ZoomStayTime);
			if (ppt > ZoomTime)
			{
				transform.localScale = ZoomScaleFrom;
			}
			else
			{
				transform.localScale = ZoomScaleFrom*  (1 + (1 - ppt/ZoomTime)*(ZoomScale - 1));
			}
		}
		else
		{
			transform.localScale = ZoomScaleFrom;
		}
	}
}
