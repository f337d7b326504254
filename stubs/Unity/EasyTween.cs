// Stand-in for the EasyTween UI asset: opens and closes the object, no animation.
using UnityEngine;

public class EasyTween : MonoBehaviour
{
	public AnimationParts animationParts = new AnimationParts ();

	public void OpenCloseObjectAnimation ()
	{
		bool open = !animationParts.isOpen;
		gameObject.SetActive (open);
		animationParts.SetStatus (open);
	}

	public class AnimationParts
	{
		internal bool isOpen;

		public void SetStatus (bool open) => isOpen = open;
	}
}
