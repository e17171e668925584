using System.Collections.Generic;
using System.Configuration;

namespace TordeNia.Common.Configuration
{
    /// <summary>
    /// 通用配置元素集合 (&lt;add .../&gt; 子元素)
    /// </summary>
    public class CommonElementCollection<T> : ConfigurationElementCollection, IEnumerable<T>
        where T : ConfigurationElement, new()
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        // Elements may repeat a name (items differ by system type), so every element is its own key.
        protected override object GetElementKey(ConfigurationElement element)
        {
            return new ElementKey(element);
        }

        /// <summary>
        /// Hides the non-generic enumerator and yields typed elements in configuration order.
        /// </summary>
        public new IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return (T)BaseGet(i);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        private sealed class ElementKey
        {
            private readonly ConfigurationElement _element;

            public ElementKey(ConfigurationElement element)
            {
                _element = element;
            }

            public override bool Equals(object obj)
            {
                // Reference equality, so two elements with identical attributes still count as
                // different keys.
                return obj is ElementKey key && ReferenceEquals(key._element, _element);
            }

            public override int GetHashCode()
            {
                // An identity hash, consistent with Equals, and not affected by any value-based
                // GetHashCode on the element.
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(_element);
            }
        }
    }
}
