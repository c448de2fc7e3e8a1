// Stand-in for UnityScript's Array (UnityScript.Lang, not to be had here): a growable list of
// objects with Push, length and an indexer.
using System.Collections;

namespace UnityScript.Lang
{
    public class Array
    {
        readonly ArrayList items = new ArrayList();

        public void Push(object value) => items.Add(value);

        public int length => items.Count;

        public object this[int index] => items[index];
    }
}
