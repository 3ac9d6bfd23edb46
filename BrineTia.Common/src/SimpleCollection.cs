/*
 * Stores items in a dictionary under keys that are upper-cased and trimmed, so lookups ignore case
 * and surrounding spaces. ItemAdded and ItemRemoved are raised as items come and go. Items can be
 * read by key or by position, and position follows the dictionary's enumeration order.
 */
using BrineTia.Common.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BrineTia.Common
{
    public class SimpleCollection<T> : IEnumerable<T>
    {
        private Dictionary<string, T> mItems = new Dictionary<string, T>();

        public event EventHandler<T> ItemAdded;

        /// <summary>
        /// The sender is passed in rather than taken as this; handler exceptions are logged and not
        /// rethrown.
        /// </summary>
        protected virtual void OnItemAdded(object sender, T item)
        {
            EventHandler<T> theEvent = ItemAdded;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(sender, item);
            }
            catch (Exception exc)
            {
                Logging.LogEventException(exc, nameof(ItemAdded), theEvent);
            }
        }

        /// <summary>
        /// ItemRemoved Event
        /// </summary>
        public event EventHandler<T> ItemRemoved;

        /// <summary>
        /// OnItemRemoved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="item"></param>
        protected virtual void OnItemRemoved(object sender, T item)
        {
            EventHandler<T> theEvent = ItemRemoved;
            try
            {
                if (theEvent == null)
                    return;
                theEvent(sender, item);
            }
            catch (Exception exc)
            {
                Logging.LogEventException(exc, nameof(ItemRemoved), theEvent);
            }
        }

        public int Count => mItems.Count;

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate normalized key, for example
        /// "Name" after " NAME ", and then no event is raised.
        /// </summary>
        public T Add(T newItem, string key)
        {
            mItems.Add(zzKey(key), newItem);
            OnItemAdded(this, newItem);
            return newItem;
        }

        /// <summary>
        /// Replaces the dictionary without raising ItemRemoved for the items dropped.
        /// </summary>
        public void Clear()
        {
            mItems = new Dictionary<string, T>();
        }

        public bool Contains(string key)
        {
            return mItems.ContainsKey(zzKey(key));
        }

        public bool Contains(string key, out T item)
        {
            if (Contains(key))
            {
                item = this[zzKey(key)];
                return true;
            }
            item = default(T);
            return false;
        }

        public void Remove(int index)
        {
            // ElementAt walks the keys up to the index, so an index outside 0 to Count-1 throws.
            string key = mItems.Keys.ElementAt(index);
            Remove(key);
        }

        public void Remove(string key)
        {
            // Reading the item first makes a missing key throw KeyNotFoundException before
            // anything is removed or raised.
            T removeItem = this[key];
            mItems.Remove(zzKey(key));
            OnItemRemoved(this, removeItem);
        }

        public List<T> ToList()
        {
            return mItems.Values.ToList();
        }

        public T this[int index] => mItems.ElementAt(index).Value;

        public T this[string key] => mItems[zzKey(key)];

        /// <summary>
        /// Upper-cases, then trims: " abc " becomes " ABC " and then "ABC". A null key throws here.
        /// </summary>
        private string zzKey(string key) => key.ToUpper().Trim();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)mItems.Values).GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mItems.Values.GetEnumerator();
        }
    }
}
