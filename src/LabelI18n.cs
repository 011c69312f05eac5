/*
 * On Awake, sets an attached UILabel's text to the translation of key.
 */
using UnityEngine;

public class LabelI18n : MonoBehaviour {

	public string key;
	private static Font arial;

	void Awake() {
		UILabel label = this.GetComponent<UILabel>();

		if (label != null) {
			label.text = I18n.GetString(this.key);
		}
	}
}
