/*
 * Named set of string settings with an optional parent group reference. Values are stored per key
 * and read back with an empty string for missing keys. Description prefers "_Description", then
 * "_summary", then the name. Equality and hashing use only the name, so two groups with the same
 * name but different settings are equal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Fb2Library.Properties;

[SuppressMessage("Microsoft.Design", "CA1036:OverrideMethodsOnComparableTypes")]
internal sealed class SettingGroup
    : IEquatable<SettingGroup>
{
    private readonly String m_name;

    private readonly Dictionary<String, String> m_settings;

    /// <summary>
    /// Only stored and returned; GetValue doesn't fall back to it.
    /// </summary>
    private SettingGroup m_group;

    public SettingGroup(String name)
    {
        if (name == null)
        {
            throw new ArgumentNullException("name");
        }

        m_name = name;
        m_settings = new Dictionary<String, String>(2);
    }

    public String Name
    {
        get
        {
            return m_name;
        }
    }

    public SettingGroup Group
    {
        get
        {
            return m_group;
        }
        set
        {
            m_group = value;
        }
    }

    /// <summary>
    /// Overwrites any existing value for the key. Null or empty keys and null values are rejected,
    /// but an empty string value is accepted.
    /// </summary>
    public void SetValue(String key, String value)
    {
        if (String.IsNullOrEmpty(key))
        {
            throw new ArgumentException(CommonStrings.ArgumentExceptionKeyIsNull);
        }

        if (value == null)
        {
            throw new ArgumentNullException(CommonStrings.ArgumentNullExceptionValue);
        }

        m_settings[key] = value;
    }

    /// <summary>
    /// A missing key returns an empty string, so callers cannot tell a missing key from an empty
    /// value. A null key makes ContainsKey throw ArgumentNullException.
    /// </summary>
    public String GetValue(String key)
    {
        if (m_settings.ContainsKey(key))
        {
            return m_settings[key];
        }

        return String.Empty;
    }

    /// <summary>
    /// For example, with no "_Description", "_summary" is "Fonts" and the name is "f1", the result
    /// is "Fonts". An empty "_summary" gives "f1".
    /// </summary>
    public String Description
    {
        get
        {
            String description = GetValue("_Description");
            if (String.IsNullOrEmpty(description))
            {
                description = GetValue("_summary");
                if (String.IsNullOrEmpty(description))
                {
                    return m_name;
                }
            }

            return description;
        }
    }

    public override String ToString()
    {
        return Description;
    }

    #region IEquatable<SettingGroup> Members

    /// <summary>
    /// Compares names with ordinal, case-sensitive string equality, so "Main" and "main" are
    /// different groups.
    /// </summary>
    public Boolean Equals(SettingGroup other)
    {
        if (other == null)
        {
            return false;
        }

        return Object.Equals(m_name, other.m_name);
    }

    #endregion

    public override Boolean Equals(Object obj)
    {
        if (Object.ReferenceEquals(this, obj))
        {
            return true;
        }

        return Equals(obj as SettingGroup);
    }

    /// <summary>
    /// Consistent with Equals because both use only the name, which the constructor guarantees is
    /// non-null.
    /// </summary>
    public override Int32 GetHashCode()
    {
        return m_name.GetHashCode();
    }
}
