/*
 * Turns the comma-split fields of one line into a raw-data object: a subclass registers one setter
 * per column in its constructor, and MapData applies setter i to field i. Each setter reads the
 * target property from the lambda and converts the text to that property's type through
 * reflection.
 */
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Reflection;
using System.Web;

using CopyTrader.Domain.Abstractions.Storage.Strategies;
using CopyTrader.Infrastructure.Storage.Strategies.Abstractions;

namespace CopyTrader.Infrastructure.Storage.Strategies;

public abstract class RawDataMapper<TRawData> : IRawDataMapper<TRawData>
    where TRawData : class, IRawData, new()
{
    private readonly List<Action<TRawData, string>> _mappings = [];

    protected void Map<TValue>(
        Expression<Func<TRawData, TValue>> propertyExpression,
        int index)
    {
        // Mappings run in registration order, so the order of the Map calls decides which field
        // each property receives.
        _mappings.Add((data, value) =>
        {
            var property = (PropertyInfo)((MemberExpression)propertyExpression.Body).Member;
            property.SetValue(data, Convert.ChangeType(value, property.PropertyType));
        });
    }

    protected void MapQueryString<TValue>(
        Expression<Func<TRawData, Dictionary<string, TValue>>> propertyExpression,
        int index)
    {
        _mappings.Add((data, value) =>
        {
            var property = (PropertyInfo)((MemberExpression)propertyExpression.Body).Member;

            // The field is read as a query string: a=1&b=2 gives keys a and b, each value
            // converted to TValue.
            NameValueCollection queryCollection = HttpUtility.ParseQueryString(value);

            var result = new Dictionary<string, TValue>();

            foreach (string key in queryCollection.Keys)
            {
                result[key] = (TValue)Convert.ChangeType(queryCollection[key]!, typeof(TValue));
            }

            property.SetValue(data, result);
        });
    }

    public TRawData MapData(string[] fields)
    {
        var data = new TRawData();

        // A line with more fields than mappings throws, while a line with fewer leaves the
        // remaining properties at their defaults.
        for (var i = 0; i < fields.Length; i++)
        {
            _mappings[i](data, fields[i]);
        }

        return data;
    }
}
