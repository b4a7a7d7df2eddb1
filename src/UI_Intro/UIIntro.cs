using UnityEngine;
using JalroRio;
using UI_Intro;

public class UIIntro : UIBase
{
	public enum Intro_Step
	{
		Patch,
    }
	
	UIIntro_Back m_introBack;
    
    public void Start()
    {
        
    }

    protected override void Init()
    {
		// The IsInit guard stops repeated Init calls from adding a second character child.
		if ( IsInit.Equals(false) )
		{
			base.Init ();
      
			GameObject resInstance = null;

			resInstance = ResourceLoader.GetPrefab( ResourceLoader.DATA.UI, "Intro/Intro_Character" ) as GameObject;
			if( resInstance != null )
			{
				// Skipped when the prefab fails to load, and m_introBack then stays null, so
				// nothing is opened.
				GameObject obj = NGUITools.AddChild( gameObject, resInstance );
				m_introBack = obj.GetComponent<UIIntro_Back>();
			}
			
			if( m_introBack != null )
			{
				m_introBack.Open();
			}
		}

    }
	

}



namespace UI_Intro
{
	public class UIIntro_Back : UIObjectBase
	{
		public UISprite m_imgLogo;
		public UILabel m_lblCopyright;

		protected override void PrevOpen()
		{
			base.PrevOpen();

			string logoSpriteName = string.Empty;
			string copyright = string.Empty;

			logoSpriteName = "titlelogo";
			copyright = "Copyright ⓒ 2018 Example Publisher INC & JalroRio.All Right Reserved.";

			if( m_imgLogo != null &&  string.IsNullOrEmpty(logoSpriteName) == false ) 
			{
				m_imgLogo.spriteName = logoSpriteName;

				// Resizes the sprite to the native size of titlelogo.
				m_imgLogo.MakePixelPerfect();
			}
			
			// Each widget is optional; a missing one is left alone.
			if( m_lblCopyright != null && string.IsNullOrEmpty(copyright) == false  )
			{
				m_lblCopyright.text = copyright;
			}

		}

	}
}
