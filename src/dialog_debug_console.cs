//=========================================================================
// ゲーム内コンソールを実装します
//
// 概要：入力、出力、履歴を利用してコマンド入力できるコンソールを実装します。
// 
//=========================================================================
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Console panel: each submitted line is stored in the history, echoed into texts and the label,
/// and sent as a CMD_&lt;first word&gt; message to commandHandler along with the whole word array.
/// </summary>
public class dialog_debug_console : MonoBehaviour {

	public UIInput input;
	public UILabel output;
	public int outputCount;
	/// <summary>
	/// The full output log; the label only shows a window of it, at most maxLineCount lines.
	/// </summary>
	private List<string> texts = new List<string>();
	public UIScrollBar scroll;
	
	// 入力履歴
	private List<string> inputHistory = new List<string>();
	
	// オブジェクト参照
	public ConsoleCommandHandler commandHandler;
	
	// 入力履歴のインデックス
	private int inputHistoryIndex = -1;
	
	// 考える必要のない処理を打ち切るためのフラグ
	public bool isEnabled = true;
	
	// 表示/非表示の設定を行う
	public void SetEnable(bool enable)
	{
		this.isEnabled = enable;
		if (enable == true) {
			GetComponent<UIAnchor>().enabled = true;
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("Default"));
			ShowTextEnd(true);
			if (Util.IsEditor())
				StartCoroutine(Co_SetFocus());
		} else {
			GetComponent<UIAnchor>().enabled = false;
			// Disabling also moves the panel far off-screen onto the "null" layer, with the anchor
			// off so it does not reposition the panel.
			transform.localPosition = new Vector3(0, 100000, 0);
			NGUITools.SetLayer(gameObject, LayerMask.NameToLayer("null"));
		}
	}

	// Use this for initialization
	void Start () {
		ObjectTag.Tagging (gameObject, ObjectType.DEV, "console");
		scroll.onChange = OnScrollBarChange;
		
		ClearOutput ();
		ShowTextEnd (true);
	}
	
	// 有効にしたときの処理です
	void OnEnable()
	{
		if (Util.IsEditor())
			StartCoroutine(Co_SetFocus());
		ShowTextEnd (true);
		ClearInput();
	}
	
	// Update is called once per frame
	void Update () {
		// History keys work only while the input field is selected and the history is not empty.
		if (UICamera.selectedObject == input.gameObject && 0 < inputHistory.Count) {
			bool isHistory = false;
			int index = inputHistoryIndex;
			if (Input.GetKeyDown(KeyCode.UpArrow)) {
				--index;
				isHistory = true;
			}
			if (Input.GetKeyDown(KeyCode.DownArrow)) {
				++index;
				isHistory = true;
			}
			if (Input.GetKeyDown(KeyCode.Home)) {
				index = 0;
				isHistory = true;
			}
			if (Input.GetKeyDown(KeyCode.End)) {
				index = inputHistory.Count;
				isHistory = true;
			}
			if (isHistory) {
				// For example, with three entries the index rests at 3 after a submit, so Up gives
				// 2 (the latest) and Down clamps back to 2.
				index = Mathf.Clamp(index, 0, inputHistory.Count - 1);
				input.text = inputHistory[index];
				inputHistoryIndex = index;
			}
		}
	}
	
	void OnDrag(Vector2 delta)
	{
		UIAnchor anchor = GetComponent<UIAnchor>();
		anchor.enabled = false;
		// Turns the screen-space drag delta into a world offset by projecting the origin and the
		// delta, then subtracting one from the other.
		Vector3 _before = anchor.uiCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 _after = anchor.uiCamera.ScreenToWorldPoint(new Vector3(delta.x, delta.y, 0));
		Vector3 _diff = _after - _before;
		Vector3 _pos = transform.position;
		_pos += _diff;
		transform.position = _pos;
	}
	
	// 入力バッファのクリア
	void ClearInput() {
		input.text = string.Empty;
	}
	
	// 出力バッファのクリア
	void ClearOutput() {
		ClearOutputBuffer(true);
	}
	
	void ClearOutputBuffer(bool clearBuffer) {
		output.text = string.Empty;
		outputCount = 0;
		// With clearBuffer false only the label is emptied, which ShowTextFromLine relies on
		// before refilling it from texts.
		if (clearBuffer == true) {
			texts.Clear();
			if (Util.IsEditor())
				StartCoroutine(Co_SetFocus());
		}
	}
	
	// logを出力バッファへ出力する
	void AddOutput(string str)
	{
		AddOutputBuffer(str, true);
	}
	
	
	void AddOutputBuffer(string str, bool addBuffer)
	{
		if (addBuffer == true) {
			if (scroll.scrollValue != 1.0f)
				ShowTextEnd(false);
			texts.Add(str);
		}
		if (isEnabled == true) {
			// Lines are added with a leading newline; once outputCount reaches maxLineCount, the
			// label text up to its first newline is cut off.
			output.text += "\n" + str;
			++outputCount;
			if (outputCount >= output.maxLineCount)
			{
				int i = output.text.IndexOf('\n');
				if (i >= 0)
				{
					output.text = output.text.Substring(i + 1);
					--outputCount;
				}
			}
		}
	}
	
	// 入力履歴に追加する
	void AddHistory(string str) {
		// Skips empty lines and a line equal to the previous entry; adding sets the index to
		// Count, one past the end, so Up recalls the latest command.
		if (inputHistory.Count > 0 && inputHistory[inputHistory.Count - 1] == str)
			return;
		if (!string.IsNullOrEmpty(str))
		{
			inputHistory.Add(str);
			inputHistoryIndex = inputHistory.Count;
		}
	}
	
	// 入力中にEnterを押すとここが動く
	void OnSubmit()
	{
		string text = input.text;
		text = text.Trim();
		AddHistory(text);
		
		AddOutput("> " + text);
		ClearInput();
		
		// コマンドを解析しに行く
		ParseCommand(text);
		
		// コンソールへのフォーカスを設定する
		// Editor実行中のみ
		if (Util.IsEditor())
			StartCoroutine(Co_SetFocus());
	}

	IEnumerator Co_SetFocus()
	{
		yield return null;
		UICamera.selectedObject = input.gameObject;
	}
	
	// 表示している座標を更新する
	void OnScrollBarChange(UIScrollBar sb)
	{
		// Maps the scroll value to a top line and caps it so a full page fits: with 50 texts,
		// maxLineCount 10 and value 0.9, the result is 45, capped to 40.
		int _newTextTopLine = (int)(texts.Count * scroll.scrollValue);
		if (_newTextTopLine + output.maxLineCount > texts.Count)
			_newTextTopLine = texts.Count - output.maxLineCount;
		ShowTextFromLine(_newTextTopLine);
	}
	
	// 最終行まで表示する
	void ShowTextEnd(bool forceRefresh)
	{
		if (forceRefresh)
			ShowTextFromLine(texts.Count - output.maxLineCount);
		else
			scroll.scrollValue = 1;
	}
	
	// 指定した行から表示する
	// 表示したい分出力してから止める
	void ShowTextFromLine(int line)
	{
		if (line < 0)
			line = 0;
		if (isEnabled == true) {
			ClearOutputBuffer(false);
			int i = 0, outputs = 0;
			foreach (string text in texts)
			{
				if (i >= line) {
					AddOutputBuffer(text, false);
					if ((++outputs) >= output.maxLineCount)
						break;
				}
				++i;
			}
		}
	}
	
	// コマンドを解析する
	void ParseCommand(string str) {
		// Splits on single spaces, so repeated spaces give empty arguments; input "foo 1" sends
		// CMD_foo with both words.
		string[] args = str.Split(new char[] {' '});
			if (args.GetLength(0) == 0) return;
			if (commandHandler != null) {
				string cmd = args[0];
				string funcName = "CMD_" + cmd;
				commandHandler.SendMessage(funcName, args, SendMessageOptions.DontRequireReceiver);
			}
	}
	
	/// 例外処理を出力する
	public static void HandleErrorLog(string logString, string stackTrace, LogType type)
	{
		// Only types other than Log are forwarded as warnings, with the stack trace appended.
		if (type != LogType.Log) {
			Log.Warning ("[" + type + "] " + logString + "\n" + stackTrace);
		}
	}
}
