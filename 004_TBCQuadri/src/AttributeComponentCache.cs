/*
 * Groups snap-ins by the value each feature holds for the one attribute chosen at construction, so
 * GetComponents can return every snap-in stored under that value, in the order they were stored.
 */
using System.Collections.Generic;
using System.Linq;
using Novapoint.Service.TaskConnector;
using Trimble.Vce.Interfaces.SnapIn;

namespace TBCQuadri ;

internal class AttributeComponentCache
{
    private readonly string _attributeName;
    private readonly Dictionary<string, IList<ISnapIn>> _componentCache = new();

    public AttributeComponentCache(string attributeName)
    {
        _attributeName = attributeName;
    }

    public void StoreComponent(Feature feature, ISnapIn snap)
    {
        var attributeValue = feature.Attributes.FirstOrDefault(x => x.Key == _attributeName).Value;
        // Features whose attribute value is null are not cached at all.
        if (attributeValue != null)
        {
            if (!_componentCache.TryGetValue(attributeValue, out var list))
            {
                list = new List<ISnapIn>();
                _componentCache.Add(attributeValue, list);
            }

            list.Add(snap);
        }
    }

    public IList<ISnapIn> GetComponents(string name)
    {
        _componentCache.TryGetValue(name, out var list);
        // An unknown name returns null rather than an empty list.
        return list;
    }
}
