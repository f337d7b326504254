/*
 * Holds the scores panel, loading placeholder and error text objects whose active state
 * GameScene.Screen reports.
 */
namespace PELSARA
{
	using UnityEngine;

	public class ScorePanelWindow : MonoBehaviour
	{
		public GameObject ScoresPanel;
		public GameObject Placeholder;
		public GameObject ErrorText;
	}
}
