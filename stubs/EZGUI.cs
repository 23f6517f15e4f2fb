// Stand-in for the EZ GUI controls the scripts use: text sprites, buttons and list items that call
// their script's method by name when tapped, scroll lists, a panel manager that shows one child
// panel at a time, text fields and state toggle buttons.
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = string.Empty;
	public string Text { get { return text; } set { text = value; } }
}

public class UIButton : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public bool controlIsEnabled = true;

	public string Text { get { SpriteText[] labels = GetComponentsInChildren<SpriteText>(); return labels.Length > 0 ? labels[0].Text : string.Empty; } }

	// Host: a touch released on the button.
	public virtual void Tap()
	{
		if (controlIsEnabled && scriptWithMethodToInvoke) scriptWithMethodToInvoke.Invoke(methodToInvoke, 0);
	}
}

public class UIListItem : UIButton
{
	public object Data;
	internal UIScrollList list;

	public override void Tap()
	{
		list.SelectedItem = this;
		base.Tap();
	}
}

public class UIScrollList : MonoBehaviour
{
	readonly List<UIListItem> items = new List<UIListItem>();
	public UIListItem SelectedItem { get; internal set; }
	public int Count { get { return items.Count; } }
	public float ScrollPosition { get; private set; }

	public void ScrollListTo(float pos) { ScrollPosition = Mathf.Clamp01(pos); }

	public UIListItem CreateItem(GameObject prefab, string text)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.parent = transform;
		go.GetComponentsInChildren<SpriteText>()[0].Text = text;
		UIListItem item = go.GetComponent<UIListItem>();
		item.list = this;
		items.Add(item);
		return item;
	}

	public void ClearList(bool destroy)
	{
		foreach (UIListItem item in items) if (destroy) Destroy(item.gameObject);
		items.Clear();
		SelectedItem = null;
	}
}

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION { Auto }
	public string CurrentPanel { get; private set; }

	public void BringIn(string panelName, MENU_DIRECTION direction)
	{
		CurrentPanel = panelName;
		// Panels switch at once: the named child is activated and every other child deactivated,
		// with none of the transitions the EZ GUI panel manager plays.
		foreach (Transform panel in transform) panel.gameObject.SetActiveRecursively(panel.name == panelName);
	}
}

public class UITextField : MonoBehaviour
{
	public string text = string.Empty;
	public string Text { get { return text; } set { text = value; } }
}

public class UIStateToggleBtn : MonoBehaviour
{
	public string[] states = { "off", "on" };
	public int state;
	public string StateName { get { return states[state]; } }
	public void ToggleState() { state = (state + 1) % states.Length; }
	public void SetToggleState(string stateName) { state = System.Array.IndexOf(states, stateName); }
}
