// Stand-in for TabTale's persisted state model, one JSON file per state in Application.persistentDataPath (outside library, stubs/TabTale).
using System;
using System.IO;
using UnityEngine;

namespace TabTale
{
    public interface IStateData
    {
        string GetStateName();
    }

    public class StateModel<T> where T : IStateData
    {
        protected T _data;
        private readonly string _path;

        public StateModel()
        {
            _data = Activator.CreateInstance<T>();
            _path = Path.Combine(Application.persistentDataPath, _data.GetStateName() + ".json");
            if (File.Exists(_path))
            {
                try
                {
                    _data = LitJson.JsonMapper.ToObject<T>(File.ReadAllText(_path)) ?? _data;
                }
                catch (Newtonsoft.Json.JsonException e)
                {
                    Debug.LogWarning("StateModel: unreadable " + _path + ": " + e.Message);
                }
            }
            ValidateInit();
        }

        protected virtual bool ValidateInit()
        {
            return _data != null;
        }

        protected void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, LitJson.JsonMapper.ToJson(_data));
        }
    }
}
