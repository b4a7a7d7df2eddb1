/*
 * Declares a lifecycle contract: setup with loose arguments, open, per-frame update, close and
 * release.
 */
using Global;
namespace Assets.Script.Unit.Mode.ExpertSkill
{
	public interface IExpertBase
	{
		void Init(params object[] args);
		void Open();
		void Closed();
		void OnUpdate();
		void Release();
	}
}
