using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace WPFFormDesigner.WPFControlUtils
{
    /// <summary>
    /// A dictionary that lists its pairs in the order they were added and tells a bound view when
    /// pairs are added or cleared.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged
    {
        private readonly Dictionary<TKey, TValue> _Values = new Dictionary<TKey, TValue>();
        private readonly List<KeyValuePair<TKey, TValue>> _Pairs = new List<KeyValuePair<TKey, TValue>>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Adds the pair at the end; a key that is already there throws ArgumentException.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            this._Values.Add(key, value);
            KeyValuePair<TKey, TValue> pair = new KeyValuePair<TKey, TValue>(key, value);
            this._Pairs.Add(pair);
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, pair, this._Pairs.Count - 1));
        }

        public void Clear()
        {
            this._Values.Clear();
            this._Pairs.Clear();
            this.CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return this._Pairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
