using System;

namespace Components.UI.SurfaceCommManager
{
	/// <summary>
	/// Holds a value that may be assigned once; a second assignment throws unless T is
	/// Nullable, in which case it is silently ignored.
	/// </summary>
	public sealed class SetOnce<T>
	{
		private T value;

		public bool HasValue { get; set; }

        public override string ToString()
        {
            // Unset yields an empty string rather than the default of T.
            if (!HasValue)
            {
                return "";
            }

            return Convert.ToString(this.value);
        }

		public T Value
		{
			get
			{
				if (!HasValue)
				{
                    // Reading before assignment throws; the check calls GetType on the stored
                    // value, so for a reference type still null this throws NullReferenceException
                    // instead.
                    if (!(value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(Nullable<>)))
                    {
                        throw new InvalidOperationException("Value not set");
                    }
                }
				return this.value;
			}
			set
			{
				if (HasValue)
				{
                    if (!(typeof(T).IsGenericType && (typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>))))
                    {
                        throw new InvalidOperationException("Value already set");
                    }
                    else
                    {
                        return;
                    }
				}
				this.value = value;
				HasValue = true;
			}
		}

        /// <summary>
        /// Returns the stored field without checking HasValue, so an unset instance gives
        /// default(T).
        /// </summary>
        public T ValueOrDefault
        {
            get
            {
                return this.value;
            }
        }

		public static implicit operator T(SetOnce<T> value)
		{
			if (value == null)
			{
				return default(T);
			}

            // An unset instance converts to default(T); an assigned one yields its stored value.
            if (value.HasValue == false)
			{
				return default(T);
			}

			return value.Value;
		}
	}
}
