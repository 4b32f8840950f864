/*
 * Numbered page button. It sets its label, swaps its sliced sprite between the page_button_up and
 * page_button_down images, and stores a page number for callers to read back.
 */
using UnityEngine;

public class PageButtonScript : MonoBehaviour {
	
	public tk2dButton button;
	public SpriteText spriteText;
	public tk2dSlicedSprite sprite;
	
	private string text = "1";
	private int page;
	
	public void SetText(string text) {
		this.spriteText.Text = text;
	}
	
	public void SetButtonEnabled(bool enabled) {
		this.sprite.SetSprite(enabled ? "page_button_up" : "page_button_down");
	}
	
	public void SetPageId(int page) {
		this.page = page;
	}
	
	public int GetPageId() {
		return this.page;
	}
}
