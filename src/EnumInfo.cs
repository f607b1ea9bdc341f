/*
 * Builds, on construction, a table of one enum's members as an int value plus a display name, kept
 * both as a list and as a dictionary keyed by the member. Names come from a public static
 * GetString(TEnum) on the global ExtensionMethods class, found by reflection, when one exists;
 * otherwise from ToString. The range queries compare against the first and last list entries, so
 * they rely on Values being ascending, as Enum.GetValues orders them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class EnumInfo<TEnum>
{
    public readonly List<EnumValue> Values = new List<EnumValue>();
    public readonly Dictionary<TEnum, EnumValue> Lookup = new Dictionary<TEnum, EnumValue>();
    public EnumInfo()
    {
        FillValues();
    }
    private void FillValues()
    {
        Clear();
        // GetMethod returns null when no such overload exists, which selects the ToString branch
        // below.
        MethodInfo getStringMethod = typeof(ExtensionMethods).GetMethod("GetString", new[] { typeof(TEnum) });

        // Cast<int> requires an int underlying type; any other underlying type throws
        // InvalidCastException here. Both sequences come from Enum.GetValues, so index pairs them.
        int[] intValues = System.Enum.GetValues(typeof(TEnum)).Cast<int>().ToArray();
        int index = 0;
        foreach (TEnum value in GetOriginalEnumerable())
        {
            EnumValue ev = new EnumValue();
            ev.Value = intValues[index];
            if (getStringMethod != null)
            {
                ev.Name = (string)getStringMethod.Invoke(value, new object[] { value });
            }
            else
            {
                ev.Name += value.ToString();
            }
            
            Values.Add(ev);

            // Members sharing a value appear twice in Enum.GetValues, and the second Add throws,
            // so the enum needs distinct values.
            Lookup.Add(value, ev);

            index += 1;
        }
    }

    private void Clear()
    {
        Values.Clear();
        Lookup.Clear();
    }

    public EnumValue GetValue(TEnum value)
    {
        EnumValue res;
        if (Lookup.TryGetValue(value, out res))
        {
            return res;
        }
        else return null;
    }

    public List<EnumValue> GetValues()
    {
        // Returns a copy so callers can change the list without touching the cached Values.
        return new List<EnumValue>(Values);
    }

    public List<EnumValue> GetValuesTill(int endValue)
    {
        List<EnumValue> list = null;
        // With an empty enum, Values[-1] throws. For values 0,1,2,5, an endValue of 7 returns
        // everything, 3 returns 0,1,2,5 (the first value at or above the end is included), and -1
        // returns null.
        if (endValue >= Values[Values.Count - 1].Value)
        {
            list = GetValues();
        }
        else if (endValue >= Values[0].Value)
        {
            list = new List<EnumValue>();
            foreach (EnumValue enumValue in Values)
            {
                list.Add(enumValue);

                if (enumValue.Value >= endValue)
                    break;
            }
        }

        return list;
    }

    public List<EnumValue> GetValuesFrom(int startValue)
    {
        List<EnumValue> list = null;
        // For values 0,1,2,5, a startValue of 3 returns only 5, 0 or less returns everything, and
        // 6 returns null.
        if (startValue <= Values[0].Value)
        {
            list = GetValues();
        }
        else if (startValue <= Values[Values.Count - 1].Value)
        {
            list = new List<EnumValue>();
            foreach (EnumValue enumValue in Values)
            {
                if (enumValue.Value >= startValue)
                    list.Add(enumValue);
            }
        }

        return list;
    }

    public List<int> GetIndexes()
    {
        List<int> res = new List<int>();

        foreach(EnumValue enumValue in Values)
        {
            res.Add(enumValue.Value);
        }

        return res;
    }

    public List<string> GetNames()
    {
        List<string> res = new List<string>();

        foreach(EnumValue enumValue in Values)
        {
            res.Add(enumValue.Name);
        }

        return res;
    }

    public IEnumerable<TEnum> GetOriginalEnumerable()
    {
        return System.Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
    }

    public List<TEnum> GetOriginalList()
    {
        return GetOriginalEnumerable().ToList();
    }
}

public class EnumValue
{
    public int Value;
    public string Name;
}
