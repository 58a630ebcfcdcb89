// Stand-in for R3.Unity's SerializableReactiveProperty<T>: a ReactiveProperty<T> kept by Unity's serializer (its `value` field) and written by Newtonsoft.Json as its plain value.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace R3
{
    [Serializable]
    [JsonConverter(typeof(SerializableReactivePropertyJsonConverter))]
    public class SerializableReactiveProperty<T> : ReactiveProperty<T>
    {
        // What Unity's serializer sees: the engine's serializer copies this field when it instantiates, so reads
        // pick up a value written here from outside (see PullSerializedValue).
        [SerializeField] T value;
        [NonSerialized] T _mirrored;
        [NonSerialized] bool _pulling;

        public SerializableReactiveProperty() : this(default) { }

        public SerializableReactiveProperty(T value) : base(value)
        {
            this.value = value;
            _mirrored = value;
        }

        void PullSerializedValue()
        {
            if (_pulling || EqualityComparer<T>.Default.Equals(value, _mirrored)) return;
            _pulling = true;
            try
            {
                _mirrored = value;
                base.Value = value;
            }
            finally { _pulling = false; }
        }

        void PushValue()
        {
            value = _mirrored = base.CurrentValue;
        }

        public override T Value
        {
            get { PullSerializedValue(); return base.Value; }
            set { PullSerializedValue(); base.Value = value; PushValue(); }
        }

        public override T CurrentValue
        {
            get { PullSerializedValue(); return base.CurrentValue; }
        }

        public override void OnNext(T value)
        {
            PullSerializedValue();
            base.OnNext(value);
            PushValue();
        }

        protected override IDisposable SubscribeCore(Observer<T> observer)
        {
            PullSerializedValue();
            return base.SubscribeCore(observer);
        }
    }

    /// <summary>Reads and writes a SerializableReactiveProperty&lt;T&gt; as its Value; reading into an existing property sets its Value (subscribers stay).</summary>
    public sealed class SerializableReactivePropertyJsonConverter : JsonConverter
    {
        static Type ValueType(Type propertyType)
        {
            for (var t = propertyType; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SerializableReactiveProperty<>))
                    return t.GetGenericArguments()[0];
            return null;
        }

        public override bool CanConvert(Type objectType) => ValueType(objectType) != null;

        public override void WriteJson(JsonWriter writer, object property, JsonSerializer serializer)
        {
            if (property == null) { writer.WriteNull(); return; }
            var valueType = ValueType(property.GetType());
            var value = property.GetType().GetProperty("Value", valueType).GetValue(property);
            serializer.Serialize(writer, value, valueType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var valueType = ValueType(objectType);
            var value = serializer.Deserialize(reader, valueType);
            if (value == null && valueType.IsValueType) value = Activator.CreateInstance(valueType);
            if (existingValue != null)
            {
                existingValue.GetType().GetProperty("Value", valueType).SetValue(existingValue, value);
                return existingValue;
            }
            return Activator.CreateInstance(objectType, value);
        }
    }
}
