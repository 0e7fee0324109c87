/*
 * Wraps a public List<T> with add, remove and index access, and lets foreach walk it through the
 * untyped IEnumerable. A closed float subclass is marked serializable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GarnoNo
{
    // Clean wrapper class for Lists.
    public class BaseReorderableList { }
    public class ReorderableList<T> : BaseReorderableList, IEnumerable
    {
        public List<T> List = new List<T>();

        public void Add(T element)
        {
            List.Add(element);
        }
        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
        public T this[int key]
        {
            get
            {
                return List[key];
            }
            set
            {
                List[key] = value;
            }
        }

        public void Remove(T element)
        {
            // Removes only the first equal element; a missing element leaves the list unchanged.
            List.Remove(element);
        }
    }

    [System.Serializable]
    public class ReorderableListFloat : ReorderableList<float> { }
}
