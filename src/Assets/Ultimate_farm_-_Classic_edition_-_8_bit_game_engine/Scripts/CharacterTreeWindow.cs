/*
 * Fills the 36-slot character tree, showing the icon and enabling clicks only for unlocked
 * characters. Each group of 12 is titled with its discovered count. Start also calls OnEnable, so
 * the tree fills on first activation.
 */
using System;
using UnityEngine;

public class CharacterTreeWindow : MonoBehaviour
{
    public GameObject container;
    public UILabel[] titleLabels;

    void OnEnable()
    {
		int[] nowDiscovered = new int[3];
		for (int i = 0; i < 36; i++)
		{
            var isCharOpened = Account.UnlockedCharacters.Contains(i + 1);

            container.transform.Find("Item-" + i + "/CharIcon").GetComponent<UISprite>().enabled = isCharOpened;
			container.transform.Find("Item-" + i).GetComponent<BoxCollider>().enabled = isCharOpened;
            container.transform.Find("Item-" + i + "/QuestionMark").GetComponent<UISprite>().enabled = !isCharOpened;

			// i / 12 picks the group, so items 0–11 count toward title 0.
			nowDiscovered[Mathf.FloorToInt(i / 12f)] += (isCharOpened) ? 1 : 0;
        }
		for (int i = 0; i < 3; i++)
		{
			titleLabels[i].text = I18n.GetString(string.Format("ui.char_tree_title_{0}", i + 1)) + " " + nowDiscovered[i] + "/12";
		}
	}

	void Start ()
	{
        OnEnable();
	}
}
