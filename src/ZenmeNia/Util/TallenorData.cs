/*
 * Gathers data helpers: JSON loading and saving through LitJson from Resources or disk, random and
 * filled collection builders, and dictionary and enumerable extensions. It also holds a value
 * range pair, a non-repeating random ID source and small math and random functions. A missing
 * resource or file yields default(T), and file read and write errors are logged and returned as
 * default or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace ZenmeNia
{
    public static class TallenorData
    {
        public static T LoadFromJsonResource<T>(string resourcesPath)
        {
            // resourcesPath is relative to a Resources folder and has no file extension.
            TextAsset asset = Resources.Load<TextAsset>(resourcesPath);
            if (asset == null)
            {
                Debug.LogWarning("TallenorData: no json resource " + resourcesPath);
                return default(T);
            }
            return JsonMapper.ToObject<T>(asset.text);
        }

        public static T LoadFromJsonFile<T>(string fullPath)
        {
            // A missing file returns default(T) with no warning, unlike a file that exists but
            // cannot be read or parsed.
            if (!File.Exists(fullPath))
            {
                return default(T);
            }
            try
            {
                return JsonMapper.ToObject<T>(File.ReadAllText(fullPath));
            }
            catch (Exception e)
            {
                Debug.LogWarning("TallenorData: cannot read " + fullPath + ": " + e.Message);
                return default(T);
            }
        }

        public static bool SaveToJsonFile(object data, string fullPath)
        {
            try
            {
                // Creates any missing parent folders first; a bare file name has no directory part
                // and skips this step.
                string dir = Path.GetDirectoryName(fullPath);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(fullPath, JsonMapper.ToJson(data));
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("TallenorData: cannot write " + fullPath + ": " + e.Message);
                return false;
            }
        }

        public static T GetRandomItem<T>(this List<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            // Random.Range with ints excludes the upper bound, so Count 3 picks index 0, 1 or 2
            // with equal chance.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Every slot gets the same value; for a reference type, each slot holds the same object.
        /// </summary>
        public static List<T> CreateList<T>(int count, T value)
        {
            List<T> list = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                list.Add(value);
            }
            return list;
        }

        public static T[] CreateArray<T>(int count, T value)
        {
            T[] array = new T[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = value;
            }
            return array;
        }

        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key)
        {
            TValue value;
            // TryGetValue sets value to default on a miss, so a missing key returns
            // default(TValue) instead of throwing; a null key still throws.
            dic.TryGetValue(key, out value);
            return value;
        }

        public static void ForEach<TKey, TValue>(this Dictionary<TKey, TValue> dic, Action<TKey, TValue> action)
        {
            foreach (KeyValuePair<TKey, TValue> pair in dic)
            {
                action(pair.Key, pair.Value);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        public static bool ToEnum<T>(this string s, out T value) where T : struct
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings.
            return Enum.TryParse(s, out value);
        }
    }

    public class TallenorRange<T>
    {
        public T From { get; private set; }
        public T To { get; private set; }

        public TallenorRange(T from, T to)
        {
            From = from;
            To = to;
        }
    }

    public class TallenorFloatRange : TallenorRange<float>
    {
        public TallenorFloatRange(float from, float to) : base(from, to)
        {
        }
    }

    /// <summary>
    /// Hands out each id from 0 to count-1 once, in random order, before any id repeats; the pool
    /// refills when it runs dry.
    /// </summary>
    public class TallenorRandomIdGenerator
    {
        private readonly int m_Count;
        private readonly List<int> m_Pool = new List<int>();

        public TallenorRandomIdGenerator(int count)
        {
            m_Count = count;
        }

        public int RandomId
        {
            get
            {
                if (m_Pool.Count == 0)
                {
                    for (int i = 0; i < m_Count; i++)
                    {
                        m_Pool.Add(i);
                    }
                }
                // Reached with an empty pool only when count is zero or negative, so 0 is returned
                // on every call.
                if (m_Pool.Count == 0)
                {
                    return 0;
                }
                // Example with count 3: the ids might come out as 2, 0, 1, and then the pool
                // refills for the next three.
                int index = UnityEngine.Random.Range(0, m_Pool.Count);
                int id = m_Pool[index];
                m_Pool.RemoveAt(index);
                return id;
            }
        }
    }

    public static class TallenorMath
    {
        public static int RandomInRange(int min, int max)
        {
            // The +1 makes max inclusive: (1, 3) yields 1, 2 or 3, unlike CCRandom.Range.
            return UnityEngine.Random.Range(min, max + 1);
        }

        public static bool Approximately(Vector3 a, Vector3 b, float epsilon)
        {
            // Compares each axis on its own with an inclusive bound, so this is a box test, not a
            // distance test: with epsilon 0.1, a gap of 0.1 on all three axes still passes.
            return Mathf.Abs(a.x - b.x) <= epsilon && Mathf.Abs(a.y - b.y) <= epsilon && Mathf.Abs(a.z - b.z) <= epsilon;
        }
    }
}

public class Pair<TFirst, TSecond>
{
    /// <summary>
    /// First is fixed after construction, while Second can be reassigned.
    /// </summary>
    public TFirst First { get; private set; }
    public TSecond Second { get; set; }

    public Pair(TFirst first, TSecond second)
    {
        First = first;
        Second = second;
    }
}

public static class CCRandom
{
    public static int Range(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static bool Bool
    {
        // Range(0, 2) returns 0 or 1, so true and false are equally likely.
        get { return UnityEngine.Random.Range(0, 2) == 1; }
    }
}
