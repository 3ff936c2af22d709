using System;
using System.Collections;
using System.Collections.Generic;

// Collections that MnConvertDefFile shares between the boot thread, the service start-up tasks
// and the tag trigger timer.
namespace EGFunctionForManager
{
    /// <summary>
    /// A list that several threads may use at once; foreach walks a copy.
    /// </summary>
    public class ObjList<T> : IEnumerable<T>
    {
        private readonly List<T> list = new List<T>();

        public int Count
        {
            get { lock (list) { return list.Count; } }
        }

        public T this[int index]
        {
            get { lock (list) { return list[index]; } }
            set { lock (list) { list[index] = value; } }
        }

        public void Add(T item)
        {
            lock (list) { list.Add(item); }
        }

        public T Find(Predicate<T> match)
        {
            lock (list) { return list.Find(match); }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (list) { return new List<T>(list).GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A set of names that several threads may use at once.
    /// </summary>
    public class StrHashSet
    {
        private readonly HashSet<string> set = new HashSet<string>();

        public bool Add(string name)
        {
            lock (set) { return set.Add(name); }
        }

        public bool Contains(string name)
        {
            lock (set) { return set.Contains(name); }
        }

        public bool Remove(string name)
        {
            lock (set) { return set.Remove(name); }
        }
    }

    /// <summary>
    /// A service's tag triggers: each name with true once it has been sent to the service.
    /// </summary>
    public struct TagTriggerInfo
    {
        public string ServiceName;
        public List<Tuple<string, bool>> TagTriggers;

        public TagTriggerInfo(int dummy)
        {
            ServiceName = string.Empty;
            TagTriggers = new List<Tuple<string, bool>>();
        }
    }
}
