// Replacement for Web.NDI.Common's web API endpoint base, written from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using Web.NDI.Common.Data;

namespace Web.NDI.Common.API
{
    /// <summary>
    /// An endpoint of the service's web API over one subject. The selector names the subject's
    /// property that a GET returns; a POST sets the [Parameter] properties from the request and
    /// runs Invoke.
    /// </summary>
    public abstract class BaseEndpoint<T> : IServiceEndpoint
    {
        private readonly string m_propertyName;

        protected BaseEndpoint(T subject, Func<T, string> selector)
        {
            Subject = subject;
            m_propertyName = selector(subject);
        }

        public T Subject { get; }

        /// <summary>
        /// True for a value that no reply may show (an encryption key): a GET then returns no
        /// content.
        /// </summary>
        public virtual bool HideValue => false;

        protected abstract void Invoke(ServiceResponse serviceResponse);

        public ServiceResponse Get()
        {
            var serviceResponse = new ServiceResponse();
            if (!HideValue)
            {
                serviceResponse.SetContent(typeof(T).GetProperty(m_propertyName)?.GetValue(Subject));
            }
            return serviceResponse;
        }

        public ServiceResponse Post(IReadOnlyDictionary<string, string> parameters)
        {
            var serviceResponse = new ServiceResponse();
            foreach (var property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var parameter = property.GetCustomAttribute<ParameterAttribute>();
                if (parameter == null)
                {
                    continue;
                }
                if (parameters.TryGetValue(parameter.Name, out var value))
                {
                    property.SetValue(this, value);
                }
                else if (parameter.Required)
                {
                    serviceResponse.SetError($"'{parameter.Name}' is required.");
                    return serviceResponse;
                }
            }
            Invoke(serviceResponse);
            return serviceResponse;
        }
    }
}
