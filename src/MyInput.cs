/*
 * Keeps its own caret index so that on-screen key presses can edit the text. OnAppendChar either
 * inserts a string at that index or, for the token "_backspace", deletes the character before it.
 * Clicks move the index to where the field puts its selection.
 */
using System.Text;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MyInput : InputField {

	private int indexFocus = 0;

	StringBuilder sb = new StringBuilder (string.Empty);

	int clickCount = 0;

	public void OnAppendChar(string chr){
		
		sb.Remove(0, sb.Length);
		
		sb.Append (text);
		
		if(chr == "_backspace"){
			
			// Backspace at position 0 has nothing to delete.
			if (indexFocus == 0) {
				return;
			} else {
				sb.Remove (indexFocus - 1, 1);
				
				indexFocus -= indexFocus > 0 ? 1 : 0;
			}
			
		} else {
			
			sb.Insert (indexFocus, chr);
			
			// The caret moves past the whole inserted string. For example, inserting "ab" at index
			// 3 leaves the caret at 5.
			indexFocus = indexFocus + chr.Length;
		}
		
		text = sb.ToString ();
	}

	public override void OnPointerClick(PointerEventData eventData) {
		
		base.OnPointerClick (eventData);
		
		// Syncs the tracked caret to the position the field chose for this click, so the next key
		// press edits at that point.
		indexFocus = selectionFocusPosition;
		
		clickCount++;
		
		clickCount /= 3;
	}
}
