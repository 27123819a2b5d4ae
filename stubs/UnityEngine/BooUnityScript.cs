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
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
