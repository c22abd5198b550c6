/*
 * Draws values from an int list without repeats: Select swaps each random pick to the tail, so the
 * first remainCount slots hold undrawn values; Reset makes all drawable again.
 */
using UnityEngine;

public class RandomSelect {
    private int[] selectList;
    private int remainCount = 0;

    public void Init(int[] list)
    {
        // Stores the caller's array itself, so Select reorders it in place.
        selectList = list;
        remainCount = selectList.Length;
    }

    public void Reset()
    {
        remainCount = selectList.Length;
    }

    public bool avaiable
    {
        get { return remainCount > 0; }
    }

    public int Select()
    {
        if (remainCount > 0)
        {
            int index = UnityEngine.Random.Range(0, remainCount);
            int nextValue = selectList[index];
            selectList[index] = selectList[remainCount - 1];
            selectList[remainCount - 1] = nextValue;

            remainCount--;

            return nextValue;
        }
        return 0;
    }
}
