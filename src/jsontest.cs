/*
 * Parses a JSON text into nested Hashtables and ArrayLists by scanning its characters once while
 * keeping a stack of enclosing containers. Quoted text and unquoted runs build a token; ':' turns
 * that token into a key, while ',' and closing brackets store it, always as a string, into the
 * current table or list. Opening brackets push the current container onto parentOb, and closing
 * ones pop it back.
 */
using System.Collections;
using UT;
using UT.JSON;

/// <summary>
/// サーバからのjsonのDeserializer
/// </summary>
public class jsontest
{
	public jsontest()
	{
	}

	/// <summary>
	/// jsonをパースしてハッシュテーブルを作る
	/// </summary>
	/// <param name='json'>
	/// json文字列
	/// </param>
	public static System.Collections.Hashtable ParseJSON(string json)
	{
		System.Collections.Hashtable retVal= new System.Collections.Hashtable ();
		System.Collections.ArrayList parentOb = new ArrayList ();
		System.Collections.ArrayList arryCurrentOb = null;
		
		char quoteChar = "\"" [0];
		// "が奇数個出ているか（文字列読込中か）
		bool inQuotes = false;
		// 文字列を読み込んだ直後か
		bool isKeyStringLoaded = false;
		// 文字列格納用
		string strword = string.Empty;
		// キー格納用
		string strkey = string.Empty;
		// 配列読込中か
		bool arrayLoading = false;
		
		// Starting at 1 and stopping before the last index skips the outermost braces, so the text
		// must begin with '{' and end with '}'; for {"a":"x","b":[1,2]} the result is a="x" and
		// b=["1","2"].
		for (int i =1; i< json.Length-1; i++) {
			char c = json [i];
			
			if(c == quoteChar ) {
				// ダブルクォーテーション処理
				if(inQuotes) {
					inQuotes = false;
					// This flag lets an empty quoted value such as "" still be stored, since
					// strword alone would look empty.
					isKeyStringLoaded = true;
					continue;
				} else {
					inQuotes = true;
					strword = string.Empty;
					continue;
				}
			}
			if(inQuotes) {
				strword += c;
				continue;
			}
			
			if (c =="{" [0]) {
				// 新たに{}ブロック開始

				// 配列の中のブロックか
				if(arrayLoading) {
					// Inside an array, the new table becomes the current container and the array
					// is pushed, so the matching '}' returns to it.
					retVal = new System.Collections.Hashtable();
					arryCurrentOb.Add(retVal);
					parentOb.Add(arryCurrentOb);
					arrayLoading = false;
				} else {
					// 非配列のブロック開始したとき
					retVal[strkey] = new System.Collections.Hashtable();
					parentOb.Add(retVal);
					retVal = (System.Collections.Hashtable)retVal[strkey];
					strkey = string.Empty;
				}
			} else if (c =="[" [0]) {
				// 新たに[]ブロック開始したとき
				
				// 配列の中の配列か
				if(arrayLoading) {
					System.Collections.ArrayList newArray = new System.Collections.ArrayList();
					arryCurrentOb.Add(newArray);
					parentOb.Add(arryCurrentOb);
					arryCurrentOb = newArray;
				} else {
					arryCurrentOb = new System.Collections.ArrayList();
					parentOb.Add(retVal);
					retVal[strkey] = arryCurrentOb;
					strkey = string.Empty;
				}
				// 配列処理を開始する
				arrayLoading = true;
			} else if (c =="]" [0] || c =="}" [0]) {
				// ブロック終了

				if(isKeyStringLoaded || string.Empty!=strword) {
					// ブロック閉じた時点で処理中のものがあったとき
					if(arrayLoading) {
						// データの取得（配列内）
						arryCurrentOb.Add(strword);
					} else {
						// データの取得（通常）
						retVal[strkey] = strword;
						strkey = string.Empty;
					}
					isKeyStringLoaded = false;
					strword = string.Empty;
				}

				// ひとつ上のブロックに移動する
				object objparent = parentOb[parentOb.Count - 1];
				parentOb.RemoveAt(parentOb.Count - 1);
				// The popped parent's type decides whether further tokens go into a table or a
				// list.
				if(typeof(Hashtable).IsInstanceOfType(objparent)) {
					retVal = (System.Collections.Hashtable)objparent;
					arrayLoading = false;
				} else {
					// 配列のブロックに戻る
					arryCurrentOb = (System.Collections.ArrayList)objparent;
					arrayLoading = true;
				}

				continue;
			} else if (c ==":" [0]) {
				// 直前の文字列はキー
				strkey = strword;
				isKeyStringLoaded = false;
				strword = string.Empty;
				continue;
			} else if (c =="," [0]) {
				// 要素区切り
				
				if(isKeyStringLoaded || string.Empty!=strword) {
					if(arrayLoading) {
						// データの取得（配列内）
						arryCurrentOb.Add(strword);
					} else {
						// データの取得（通常）
						retVal[strkey] = strword;
						strkey = string.Empty;
					}
					isKeyStringLoaded = false;
					strword = string.Empty;
					continue;
				}
			} else {
				// Unquoted characters, whitespace included, are appended verbatim, so numbers,
				// true and null are kept as their raw text.
				strword += c;
			}
		}
		
		// {}で囲まれるjsonであれば使用することはない
		if(isKeyStringLoaded || string.Empty!=strword) {
			if(arrayLoading) {
				// データの取得（配列内）
				arryCurrentOb.Add(strword);
			} else {
				// データの取得（通常）
				retVal[strkey] = strword;
				strkey = string.Empty;
			}
			isKeyStringLoaded = false;
		}

		return retVal;
	}

}
