/*
 * Keeps notice lines in a queue and plays them through scrollText one at a time.
 * OnScrollingTextFinished starts the next line, or hides the strip and clears mScrolling once the
 * queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scrolls server notices across the screen one after another; tagged "scroll_notice".
/// </summary>
public class notice_scrolling_panel : MonoBehaviour {
	public scrolling_text_component scrollText;

	private Queue<string> mNotices = new Queue<string>();
	private bool mScrolling = false;

	void Start() {
		if (!mScrolling) {
			UIHelper.SetActive(scrollText.gameObject, false);
		}
	}

	public void AddNotice(string msg) {
		mNotices.Enqueue(msg);
		// The handler is called directly only when nothing is scrolling, so a line added
		// mid-scroll waits its turn.
		if (!mScrolling) {
			OnScrollingTextFinished();
		}
	}

	void OnScrollingTextFinished() {
		if (mNotices.Count > 0) {
			mScrolling = true;
			UIHelper.SetActive(scrollText.gameObject, true);
			scrollText.BeginScroll(mNotices.Dequeue(), 1f);
		} else {
			mScrolling = false;
			UIHelper.SetActive(scrollText.gameObject, false);
		}
	}
}
