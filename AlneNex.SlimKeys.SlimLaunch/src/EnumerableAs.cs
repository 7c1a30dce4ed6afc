using System;
using System.Collections;
using System.Collections.Generic;

namespace AlneNex.SlimKeys.SlimLaunch
{
    /// <summary>
    /// Enumerates a sequence of <typeparamref name="TFrom"/> as a sequence of <typeparamref name="TTo"/>.
    /// </summary>
    public class EnumerableAs<TFrom, TTo> : IEnumerable<TTo>
        where TFrom : TTo
    {
        private IEnumerable<TFrom> m_inner;

        public EnumerableAs(IEnumerable<TFrom> inner)
        {
            m_inner = inner;
        }

        public IEnumerator<TTo> GetEnumerator()
        {
            foreach (TFrom item in m_inner)
                yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
