/*
 * Maps each key to a list of values, creating the list on first Add and skipping a value already
 * stored under that key.
 */
using System;
using System.Collections.Generic;
 
public sealed class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>> {

    public void Add(TKey key, TValue value) {
        if(this.ContainsKey(key)) {
            List<TValue> values = this[key];
            // Contains uses default equality and scans the whole list.
            if (!values.Contains(value))
            {
                values.Add(value);
            }
        } else {
            List<TValue> values = new List<TValue>();
            values.Add(value);
            base.Add(key, values);
        }
    }
}
