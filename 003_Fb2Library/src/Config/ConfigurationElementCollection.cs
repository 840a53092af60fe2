/*
 * Typed wrapper over the untyped configuration element collection. Subclasses supply the
 * collection type, the element name and a key extractor returning K. The base storage is then
 * reached through typed Add, Remove, Clear and two indexers that cast results back to T.
 */
using System.Configuration;
namespace Fb2Library.Config {
    public abstract class ConfigurationElementCollection<K, T> : ConfigurationElementCollection where T: ConfigurationElement, new() {
        public abstract override ConfigurationElementCollectionType CollectionType {get;}
        protected abstract override string ElementName { get;}
        protected abstract K GetElementKey(T element);
        protected override ConfigurationElement CreateNewElement() {
            return new T();
        }
        protected override object GetElementKey(ConfigurationElement element) {
            // The base class calls this untyped override; it forwards to the typed extractor, so
            // an element that is not a T throws InvalidCastException here.
            return GetElementKey((T)element);
        }

        public void Add(T element) {
            base.BaseAdd(element);
        }

        public void Remove(K key) {
            base.BaseRemove(key);
        }

        public void Clear() {
            base.BaseClear();
        }

        public T this[K key] {
            get {
                return (T)base.BaseGet(key);
            }
        }

        public T this[int index] {
            get {
                return (T)base.BaseGet(index);
            }
        }
    }
}
