/*
 * Caches Unity objects loaded through ResourcesLoader, grouped by ResourceType and then by short
 * name, so repeated requests return the cached object instead of loading again. Atlases are loaded
 * in one call into the kUIIcon group, and _atlasPool remembers which sprite names each atlas
 * added, so getAtlasResource can rebuild the set from the cache and unloadAtlasResources can free
 * exactly those entries. Keys are the text after the last '/' of the given path, so two paths
 * ending in the same name share one cache slot. Unloading calls Resources.UnloadAsset and then
 * removes the entries.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ResourcesManager {
    public static readonly ResourcesManager Instance = new ResourcesManager();

    /// <summary>
    /// Outer key is the ResourceType, inner key the short name or the object's own name;
    /// CheckPoolDic must run before an inner dictionary is written.
    /// </summary>
    private Dictionary<ResourceType, Dictionary<string, Object>> _objPool = new Dictionary<ResourceType, Dictionary<string, Object>>();
    /// <summary>
    /// Maps an atlas's short name to the names of the sprites that atlas added to the kUIIcon pool.
    /// </summary>
    private Dictionary<string, List<string>> _atlasPool = new Dictionary<string, List<string>>();


    public ResourcesManager() {
    }

    // 获取资源
    public Object getResource(string resFullName, ResourceType type) {
        // LastIndexOf gives -1 when the path has no '/', so +1 yields 0 and the whole string is
        // used; 'UI/Bag/sword' gives 'sword'.
        var resName = resFullName.Substring(resFullName.LastIndexOf("/") + 1);
        if ( _objPool.ContainsKey(type) && _objPool[type].ContainsKey(resName)) {
            return _objPool[type][resName];
        } else {
            // The loader is given the short name, not the full path.
            var temp = ResourcesLoader.loadResources(resName);
            // Unity's bool conversion on Object is false for null or destroyed objects, so a
            // failed load is not cached and the next call tries loading again.
            if (temp) {
                CheckPoolDic(_objPool, type);
                _objPool[type].Add(resName, temp);
                return temp;
            } else {
                return null;
            }
        }

    }

    // 获取图集资源
    public Object[] getAtlasResource(ModuleType mType) {
        var sb = new StringBuilder();
        sb.Append("UI/");
        // A module whose prefix is 'Bag' would give the path 'UI/BagIcon'.
        sb.Append(DataManager.getModulePrefix(mType));
        sb.Append("Icon");
        return getAtlasResource(sb.ToString());
    }

    public Object[] getAtlasResource(string resFullName) {
        Object[] objs;

        var resName = resFullName.Substring(resFullName.LastIndexOf("/") + 1);
        // On a cache hit the array is rebuilt from kUIIcon, skipping names unloadResource has
        // since removed, so it can be shorter than the first result.
        if (_atlasPool.ContainsKey(resName)) {
            var temp = new List<Object>();
            for (int i = 0; i < _atlasPool[resName].Count; i++) {
                if (_objPool[ResourceType.kUIIcon].ContainsKey(_atlasPool[resName][i])) {
                    temp.Add(_objPool[ResourceType.kUIIcon][_atlasPool[resName][i]]);
                }
            }
            objs = temp.ToArray();
        } else {
            objs = loadAtlasResource(resFullName);
        }
        return objs;
    }

    public List<Object> getResourceByType(ResourceType type, string typeName) {
        var list = new List<Object>();
        if (!_objPool.ContainsKey(type)) {
            return list;
        }
        foreach (var item in _objPool[type]) {
            // Matches by substring of the object's own name, so typeName 'hat' matches both
            // 'hat_1' and 'redhat'.
            if (item.Value.name.Contains(typeName)) {
                list.Add(item.Value);
            }
        }
        return list;
    }

    private Object[] loadAtlasResource(string resFullName) {
        var resName = resFullName.Substring(resFullName.LastIndexOf("/") + 1);
        var resArray = ResourcesLoader.loadAllResource(resFullName);
        var list = new List<string>();
        CheckPoolDic(_objPool, ResourceType.kUIIcon);
        for (int i = 0; i < resArray.Length; i++) {
            // Sprites whose names are already in kUIIcon, for example from another atlas, are not
            // recorded for this atlas, so unloading this atlas leaves them in place.
            if (resArray[i] != null && !_objPool[ResourceType.kUIIcon].ContainsKey(resArray[i].name)) {
                _objPool[ResourceType.kUIIcon].Add(resArray[i].name, resArray[i]);
                list.Add(resArray[i].name); // 缓存
            }
        }
        // Dictionary.Add throws on a duplicate name; getAtlasResource calls this method only after
        // finding the name absent.
        _atlasPool.Add(resName, list); // 缓存
        // Returns the whole loaded array, including items skipped above as null or already cached.
        return resArray;
    }

    public void PreLoadAssets<T>(List<string> resources, ResourceType type) {
        var len = resources.Count;
        CheckPoolDic(_objPool, type);
        for (int i = 0; i < len; i++) {
            // Loading finishes through the callback, so the pool may fill after this method
            // returns, and items are keyed by each object's own name rather than by the requested
            // path.
            ResourcesLoader.Instance.loadStreamingAssets<T>(resources[i], (Unit) => {
                if (Unit != null && !_objPool[type].ContainsKey(Unit.name)) {
                    _objPool[type].Add(Unit.name, Unit);
                }
            });
        }
    }
    // 清理一个图集缓存
    public bool unloadAtlasResources(ModuleType mType) {
        var sb = new StringBuilder();
        sb.Append("UI/");
        sb.Append(DataManager.getModulePrefix(mType));
        sb.Append("Icon");
        return unloadAtlasResources(sb.ToString());
    }

    // 清理一个资源缓存
    public bool unloadResource(string resFullName, ResourceType type) {
        var resName = resFullName.Substring(resFullName.LastIndexOf("/") + 1);
        if (!_objPool.ContainsKey(type)) {
            return false;
        }
        if (_objPool[type].ContainsKey(resName)) {
            // The asset is unloaded first and then its cache entry removed, so a later getResource
            // loads it again.
            Resources.UnloadAsset(_objPool[type][resName]);
            _objPool[type].Remove(resName);
            return true;
        } else {
            return false;
        }
    }

    // 清理一组资源缓存
    public bool unloadAtlasResources(string resFullName) {
        var resName = resFullName.Substring(resFullName.LastIndexOf("/") + 1);
        if (!_objPool.ContainsKey(ResourceType.kUIIcon)) {
            return false;
        }
        if (_atlasPool.ContainsKey(resName)) {
            for (int i = 0; i < _atlasPool[resName].Count; i++) {
                if (_objPool[ResourceType.kUIIcon].ContainsKey(_atlasPool[resName][i])) {
                    Resources.UnloadAsset(_objPool[ResourceType.kUIIcon][_atlasPool[resName][i]]);
                    _objPool[ResourceType.kUIIcon].Remove(_atlasPool[resName][i]);
                }
            }
            // The atlas record is dropped even when some of its sprites were already gone from
            // kUIIcon, so the next getAtlasResource reloads the whole atlas.
            _atlasPool.Remove(resName);
            return true;
        } else {
            return false;
        }
    }

    // 元素一定存在
    private void CheckPoolDic(Dictionary<ResourceType, Dictionary<string, Object>> dic, ResourceType value) {
        // Makes sure the inner dictionary for a type exists before callers index into it.
        if (!dic.ContainsKey(value)) {
            var newDic = new Dictionary<string, Object>();
            dic.Add(value, newDic);
        }
    }
}
