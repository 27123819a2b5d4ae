// Stand-in for the game engine's API: the hash and array types shipped with its scripting runtime.
using System.Collections;

namespace Boo.Lang
{
    public class Hash : Hashtable { }
}

namespace UnityScript.Lang
{
    public class Array : IEnumerable
    {
        readonly ArrayList items = new ArrayList();

        public void Add(object value) { items.Add(value); }
        public int length => items.Count;
        public object this[int index] { get => items[index]; set => items[index] = value; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
