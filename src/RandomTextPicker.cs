/*
 * Holds text keys and returns one at random, all of them, or all in shuffled order.
 */
using UnityEngine;

public class RandomTextPicker  
{
    public string[] textKeys;
	// Use this for initialization
	public RandomTextPicker(string[] keys) {
        textKeys = keys;
	}
    
    public string getText() {
        return textKeys[Random.Range(0, textKeys.Length)];
    }

    public string[] getAllTexts()
    {
        return textKeys;
    }

    public string[] getAllTextsShuffled()
    {
        string[] tk = getAllTexts();
        // Fisher-Yates shuffle of the stored array itself, so the picker's own order changes too.
        for (int t = 0; t < tk.Length; t++)
        {
            string tmp = tk[t];
            int r = Random.Range(t, tk.Length);
            tk[t] = tk[r];
            tk[r] = tmp;
        }
        return tk;
    }
}
