/*
 * Shows the license text from the "EULA" resource in an IMGUI scroll view, with a checkbox and a
 * clickable label that both flip agreement. Continue does nothing until agreement is set. Once
 * pressed, it activates the account form and OnGUI stops drawing, and OnEnable reactivates that
 * form if the popup is enabled again later. Scroll starts an eased scroll that Update plays out
 * frame by frame; while it runs, user scroll input is ignored.
 */
using UnityEngine;

public class EULAPopupGUIManager : GuiElement
{
	[SerializeField]
	public GameObject createAccoutForm;

	private string _eulaText;
	private bool _eulaAgreed;
	private bool _continueClicked;
	
	private Vector2 mScrollPos = new Vector2(0,0);
	public float scrollViewWidth = 0.9f;
	public float scrollTime = 0.5f; // seconds
	public float scrollDelta = 50;
	
	/// <summary>
	/// -1 in these fields means no scroll animation; IsScrolling tests only the start time.
	/// </summary>
	private float mAnimScrollDestY = -1;
	private float mAnimScrollStartY = -1;
	private float mAnimScrollStartTime = -1;
	
	void OnEnable()
	{		
		if (string.IsNullOrEmpty(_eulaText))
		{
			_eulaText = Resources.Load<TextAsset>( "EULA" ).ToString();
		}
		
		if (_continueClicked)
		{
			createAccoutForm.SetActive( true );
		}
	}
		
	bool IsScrolling { get {return mAnimScrollStartTime >= 0;} }
	void Update()
	{
		if (IsScrolling)
		{
			// With scrollTime 0.5 and 0.25 s elapsed, t is 0.5 and the view is halfway. Mathf.Lerp
			// clamps t, so the last frame lands exactly on the destination.
			float t = (Time.time - mAnimScrollStartTime)/scrollTime;
			mScrollPos.y = Mathf.Lerp(mAnimScrollStartY, mAnimScrollDestY, t);
			if (t >= 1)
			{
				mAnimScrollStartTime = -1;
			}
		}
	}
	void Scroll(float delt)
	{
		// delt is a fraction of screen height: 0.1 on a 1080-pixel screen moves 108 pixels.
		mAnimScrollDestY = mScrollPos.y + delt*Screen.height;
		mAnimScrollStartY = mScrollPos.y;
		mAnimScrollStartTime = Time.time;
		
	}
	
	public
	void OnGUI()
	{
		if (_continueClicked)
		{
			return;
		}
		
		GUI.depth = guiDepth;
		GUI.skin = skin;
		
		// height is fully scaled to current screen, width is scalable for resizing UI without
		// exceeding Unity layout engine
		float s = Screen.height / GuiScaleH;
		// If Screen.height is twice GuiScaleH, s is 2 and everything drawn below is doubled.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(s, s, 1));
		GUI.color = GuiColor;
		float width = location.width;
		float height = location.height;
		// x and width are fractions of screen width, divided by s to undo the matrix; y and height
		// are fractions of the unscaled GuiScaleH.
		var pos = new Rect(location.x * Screen.width / s, location.y * GuiScaleH, width * Screen.width / s, height * GuiScaleH);
		GUILayout.BeginArea(pos);
		
		
		GUILayout.BeginVertical(skin.box);
			GUILayout.Space( 20 );
			GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				Vector2 scrChange = GUILayout.BeginScrollView(mScrollPos, false, false, skin.horizontalScrollbar, skin.verticalScrollbar, GUILayout.Width(scrollViewWidth*pos.width));
				// While an animation runs the user's drag is discarded, so Update's interpolation
				// is not fought.
				if (!IsScrolling)
				{
					mScrollPos = scrChange;
				}
				GUILayout.Label(_eulaText, skin.label);
				GUILayout.EndScrollView();
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			
			GUILayout.Space( 20 );
			
			GUILayout.BeginHorizontal();
				_eulaAgreed = GUILayout.Toggle(_eulaAgreed, string.Empty, skin.toggle );
				if ( GUILayout.Button(" I accept the terms of the License Agreement", skin.label ) )
				{
					_eulaAgreed = !_eulaAgreed;
				}
				GUILayout.FlexibleSpace();
				// The half-transparent tint only marks Continue as inactive; the saved color is
				// restored right after the button.
				Color oldColor = GUI.color;
				if ( !_eulaAgreed ) {
					GUI.color = new Color(1f,1f,1f, .5f);
				}
				// A press while not agreed is ignored.
				if (GUILayout.Button("Continue", skin.button, GUILayout.Width(300), GUILayout.Height(100) ) && _eulaAgreed)
				{
					_continueClicked = true;
					createAccoutForm.SetActive( true );
				}
				GUI.color = oldColor;
			GUILayout.EndHorizontal();
			
			GUILayout.Space( 20 );
			
		GUILayout.EndVertical();
		
		
		GUILayout.EndArea();
	}
}
