/*
 * Wraps a layout button built from child objects named Title, Value and Back. Awake caches their
 * label and button components, SetText updates the value label, and Off greys both labels and
 * disables the button.
 */
namespace Lorvaren
{
	/// <summary>
	/// Layout button
	/// </summary>
	public class LayoutButton : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Labels
		/// </summary>
		private UILabel m_labelTitle;
		private UILabel m_labelValue;
		private UIButton m_button;

		// Use this for initialization
		private void Awake()
		{
			// FindChild returns null for a missing child, and reading gameObject from null then
			// throws, so all three children must exist.
			var trans = gameObject.transform.FindChild("Title");
			var o = trans.gameObject;

			if (o)
			{
				m_labelTitle = o.GetComponent("UILabel") as UILabel;
			}

			trans = gameObject.transform.FindChild("Value");
			o = trans.gameObject;

			if (o)
			{
				m_labelValue = o.GetComponent("UILabel") as UILabel;
			}

			trans = gameObject.transform.FindChild("Back");
			o = trans.gameObject;

			if (o)
			{
				m_button = o.GetComponent("UIButton") as UIButton;
			}
		}

		public void SetText(string s)
		{
			if (m_labelValue)
			{
				m_labelValue.text = s;
			}
		}

		/// <summary>
		/// Uses all three cached components, so Awake must have found each of them.
		/// </summary>
		public void Off()
		{
			m_labelTitle.color = new UnityEngine.Color32(180, 180, 180, 120);
			m_labelValue.color = new UnityEngine.Color32(180, 180, 180, 120);
			m_button.enabled = false;
		}

		public void SetInactiveBg()
		{
			// Only the background is shown inactive; the button stays enabled.
			m_button.defaultColor = new UnityEngine.Color32(180, 180, 180, 120);
		}

	}


}
