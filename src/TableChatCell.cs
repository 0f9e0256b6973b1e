/*
 * Shows one chat message in a table cell by clearing the cell's children, then adding a fresh
 * active copy of a message template filled from the message.
 */
using UnityEngine;
using UnityEngine.UI;
using Prinovio;
using EvleTra;

public class TableChatCell : TableViewCell  {

	public void SetData(ChatMsg msg, GameObject msgCell) {
		if (transform.childCount > 0) {
			foreach (Transform childObj in transform) {
				Destroy (childObj.gameObject);
			}
		}

		GameObject newMsg = Instantiate(msgCell, Vector2.zero, Quaternion.identity);
        newMsg.transform.SetParent(transform, false);
        newMsg.transform.localScale = Vector3.one;
        newMsg.SetActive(true);

		UIChatMessageItem item = newMsg.GetComponent<UIChatMessageItem> ();
		item.SetMessage (msg);
	}
}
