/*
 * Tracks objects the caller creates as either in use or free: objects enter through Add, move to
 * the free list when released, and are handed out again by Alloc, which never creates any.
 */
using System;
using System.Collections.Generic;

public class ObjectPool
{
    private List<object> listUsing = new List<object>();
    private List<object> listFree = new List<object>();

    public object Alloc()
    {
        // Stays null when nothing is free, so the caller must then create an object and Add it.
        object obj = null;
        if (0 < listFree.Count)
        {
            foreach (var item in listFree)
            {
                obj = item;
                // Breaking right after Remove avoids the exception foreach throws once its list
                // has changed.
                listFree.Remove(item);
                break;
            }
            listUsing.Add(obj);
        }
        return obj;
    }

    public void Add(object usingObject)
    {
        listUsing.Add(usingObject);
    }

    public void Free(object freeObj)
    {
        foreach (var item in listUsing)
        {
            if (item == freeObj)
            {
                listFree.Add(item);
                listUsing.Remove(item);
                break;
            }
        }
    }

    public void FreeAll()
    {
        foreach (var item in listUsing)
        {
            listFree.Add(item);
        }
        listUsing.Clear();
    }

    public void ReleaseAll()
    {
        listUsing.Clear();
        listFree.Clear();
    }
}
