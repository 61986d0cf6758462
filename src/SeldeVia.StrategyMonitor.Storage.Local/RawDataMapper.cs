/*
 * Builds a raw-data object from the fields of one split line. Subclass constructors register one
 * setter delegate per column, and MapData runs them against a new instance.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Web;

using SeldeVia.StrategyMonitor.Storage.Local.Abstractions;

namespace SeldeVia.StrategyMonitor.Storage.Local;

public abstract class RawDataMapper<TRawData> : IRawDataMapper<TRawData>
    where TRawData : class, IRawData, new()
{
    private readonly List<Action<TRawData, string>> _mappings = [];

    /// <summary>
    /// The setter reads the property from the lambda body, which must be a plain member access such
    /// as data =&gt; data.Symbol, or the cast throws. It stores the field converted by
    /// Convert.ChangeType to the property type.
    /// </summary>
    protected void Map<TValue>(Expression<Func<TRawData, TValue>> propertyExpression, int index)
    {
        _mappings.Add((data, value) =>
        {
            var propertyInfo = (PropertyInfo)((MemberExpression)propertyExpression.Body).Member;
            propertyInfo.SetValue(data, Convert.ChangeType(value, propertyInfo.PropertyType));
        });
    }

    /// <summary>
    /// Parses the field as a URL query string: "a=1&amp;b=2" becomes a new dictionary {a:"1",
    /// b:"2"}. Each value is converted to TValue.
    /// </summary>
    protected void MapQueryString<TValue>(Expression<Func<TRawData, Dictionary<string, TValue>>> propertyExpression, int index)
    {
        _mappings.Add((data, value) =>
        {
            var propertyInfo = (PropertyInfo)((MemberExpression)propertyExpression.Body).Member;
            {
                var queryString = HttpUtility.ParseQueryString(value);
                var dictionary = new Dictionary<string, TValue>();

                foreach (var key in queryString.Keys.Cast<string>())
                {
                    dictionary[key] = (TValue)Convert.ChangeType(queryString[key]!, typeof(TValue));
                }

                propertyInfo.SetValue(data, dictionary);
            }
        });
    }

    /// <summary>
    /// Setter i receives field i. Extra fields throw ArgumentOutOfRangeException; missing trailing
    /// fields leave defaults.
    /// </summary>
    public TRawData MapData(string[] fields)
    {
        var rawData = new TRawData();
        for (int index = 0; index < fields.Length; index++)
        {
            _mappings[index](rawData, fields[index]);
        }

        return rawData;
    }
}
