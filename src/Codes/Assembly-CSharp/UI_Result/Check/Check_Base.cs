/*
 * Base for a result-screen check panel. SetData stores the inputs, CheckOK decides whether the
 * panel applies, Open activates the panel and runs Init then OnReset, and Closed deactivates it
 * and runs OnRelease. AnimTrans looks up the child named Anim on first use and caches it.
 */
using UnityEngine;

namespace UI_Result.Check
{
	public abstract class Check_Base : MonoBehaviour
	{
		Transform	anim = null;
		protected Transform AnimTrans { 
			get {
				if( anim == null ) {	
					anim = transform.FindChild( "Anim" ); 
				}
				return anim; 
			} 
		}

		virtual public void	SetData( params object[] args )
		{
			Init();
		}

		public abstract bool CheckOK();

		virtual public void Open()
		{
			SetActive( true );
			Init();
			OnReset();
		}

		virtual public void Closed()
		{
			SetActive( false );
			OnRelease();
		}

		protected void SetActive( bool activate )
		{
			gameObject.SetActive( activate );
		}
		
		virtual protected void Init(){}
		virtual protected void OnRelease(){}
		virtual protected void OnReset() {}
	}
} // namespace UI_Result.Check
