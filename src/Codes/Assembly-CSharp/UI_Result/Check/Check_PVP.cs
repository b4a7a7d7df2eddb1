/*
 * League change result check. SetData takes the league value before and after, and CheckOK is true
 * when they differ. Open closes at once when nothing changed. Otherwise it sets the up or down
 * message, the arrow flip and the effect, lays out the two leagues and tweens the marks and
 * labels. OnRelease clears the widgets and the stored values.
 */
using UnityEngine;
using JalroRio;
using Global;

namespace UI_Result.Check
{
	public class Check_PVP : Check_Base
	{
		/// <summary>
		/// Length in seconds of each scale tween in Open.
		/// </summary>
		const float kMarkChangeTime = 0.3f;

		ResourceAttacher m_fx = null;
		UILabel m_lblMessage;
		UISprite m_imgArrow;
		UISprite m_imgLeftLeagueMark, m_imgRightLeagueMark;
		UILabel m_lblLeftLeagueName, m_lblRightLeagueName;
		int before_value;
		int after_value;

		override public bool CheckOK()
		{
			bool result = false;
			result = ( before_value == after_value ) == false;
			return result;
		}

		public override void SetData(params object[] args)
		{
			base.SetData( args );
			before_value = (int)args[ 0 ];
			after_value = (int)args[ 1 ];
		}

		public override void Open()
		{
			// With no league change the panel hides itself without running Init or OnReset.
			if( after_value == before_value ) {
				Closed();
				return;
			}

			base.Open();

			bool isChangeUp = after_value > before_value;
			m_lblMessage.text = GlobalFunction.GetString( isChangeUp == true ? 170299 : 170300 );
			// The arrow is drawn as-is for a rise and flipped vertically for a drop.
			m_imgArrow.flip = ( isChangeUp == true ) ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Vertically;
			m_fx.SetActive( isChangeUp );

			// The left side shows the old league on a rise and the new one on a drop, so the right
			// side always holds the larger league value.
			UITool.SetLeagueImage( m_imgLeftLeagueMark, ( isChangeUp == true ) ? before_value : after_value );
			UITool.SetLeagueImage( m_imgRightLeagueMark, ( isChangeUp == true ) ? after_value : before_value );
			UITool.SetLeagueName( m_lblLeftLeagueName, ( isChangeUp == true ) ? before_value : after_value );
			UITool.SetLeagueName( m_lblRightLeagueName, ( isChangeUp == true ) ? after_value : before_value );

			Transform trans = null;
			trans = m_imgLeftLeagueMark.transform;
			// The marks trade emphasis. On a rise the left mark shrinks from 1 to 0.8 while the
			// right grows from 0.8 to 1; a drop does the reverse.
			trans.localScale = Vector3.one * ( isChangeUp == true ? 1f : 0.8f );
			LeanTween.scale( trans.gameObject, Vector3.one * ( isChangeUp == true ? 0.8f : 1f ), kMarkChangeTime ).setEase( LeanTweenType.easeOutCubic );

			trans = m_imgRightLeagueMark.transform;
			trans.localScale = Vector3.one * ( isChangeUp == true ? 0.8f : 1f );
			LeanTween.scale( trans.gameObject, Vector3.one * ( isChangeUp == true ? 1f : 0.8f ), kMarkChangeTime ).setEase( LeanTweenType.easeOutCubic );

			trans = m_lblLeftLeagueName.transform;
			trans.transform.localScale = Vector3.zero;
			// The names and the message pop in from zero scale after a 0.6 s delay, once the 0.3 s
			// mark change is over.
			LeanTween.scale( trans.gameObject, Vector3.one, kMarkChangeTime ).setDelay( 0.6f ).setEase( LeanTweenType.easeOutBack );

			trans = m_lblRightLeagueName.transform;
			trans.transform.localScale = Vector3.zero;
			LeanTween.scale( trans.gameObject, Vector3.one, kMarkChangeTime ).setDelay( 0.6f ).setEase( LeanTweenType.easeOutBack );

			trans = m_lblMessage.transform;
			trans.transform.localScale = Vector3.zero;
			LeanTween.scale( trans.gameObject, Vector3.one, kMarkChangeTime ).setDelay( 0.6f ).setEase( LeanTweenType.easeOutBack );
		}

		protected override void Init()
		{
			base.Init();
			Transform animTrans = transform.FindChild( "Anim" );

			m_fx				= UITool.FindComponent<ResourceAttacher>( this, "Effect" );
			m_fx.targetActivate	= false;

			m_lblMessage		= UITool.FindComponent<UILabel>( animTrans, "lblMessage" );
			m_imgArrow			= UITool.FindComponent<UISprite>( animTrans, "imgArrow" );
			m_imgLeftLeagueMark	= UITool.FindComponent<UISprite>( animTrans, "Left/imgLegue" );
			m_imgRightLeagueMark = UITool.FindComponent<UISprite>( animTrans, "Right/imgLegue" );
			m_lblLeftLeagueName	= UITool.FindComponent<UILabel>( animTrans, "Left/lblLeagueName" );
			m_lblRightLeagueName= UITool.FindComponent<UILabel>( animTrans, "Right/lblLeagueName" );
		}

		protected override void OnReset()
		{
			base.OnReset();
			// LeanTween is reset globally before each opening, which also drops tweens running on
			// other objects.
			LeanTween.reset();
			LeanTween.init();
		}

		protected override void OnRelease()
		{
			m_lblMessage = null;
			m_imgArrow = null;
			m_imgLeftLeagueMark = m_imgRightLeagueMark = null;
			m_lblLeftLeagueName = m_lblRightLeagueName = null;
			before_value = after_value = -1;
			base.OnRelease();
		}
	}
} // namespace UI_Result.Check
