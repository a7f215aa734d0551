/*
 * Base class for view models that provides a change-detecting setter. It stores the new value and
 * invokes the callback only when the value differs from the backing field under
 * EqualityComparer<T>.Default. It returns true when a change happened. The overloads differ only
 * in what the callback receives.
 */
using System;
using System.Collections.Generic;

namespace Playable.Application.ViewModels
{
    public class ViewModel
    {
        protected bool SetPropertyValue<T>(ref T backingField, T newValue, Action onChanged)
        {
            // Two nulls count as equal, so setting null over null returns false and skips the
            // callback.
            if (EqualityComparer<T>.Default.Equals(backingField, newValue))
                return false;
            backingField = newValue;
            onChanged?.Invoke();
            return true;
        }

        protected bool SetPropertyValue<T>(ref T backingField, T newValue, Action<T> onChanged)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, newValue))
                return false;
            backingField = newValue;
            onChanged?.Invoke(newValue);
            return true;
        }

        /// <summary>
        /// The callback receives (new, old) in that order. The old value is captured before the
        /// field is overwritten.
        /// </summary>
        protected bool SetPropertyValue<T>(ref T backingField, T newValue, Action<T, T> onChanged)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, newValue))
                return false;
            var oldValue = backingField;
            backingField = newValue;
            onChanged?.Invoke(newValue, oldValue);
            return true;
        }
    }
}
