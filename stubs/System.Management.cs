// A stand-in for the Windows host's WMI (System.Management): it serves the instances that the
// host file named by WINDOWS_HOST lists under "wmi", by class name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

using Stubs;

namespace System.Management
{
    /// <summary>
    /// Runs a SELECT * FROM query against the host file.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementObjectSearcher"/> class.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            _query = queryString;
        }

        /// <summary>
        /// Returns the instances of the class after FROM; a class that is not listed fails.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var className = _query.Substring(_query.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase) + 6).Trim();
            if (!WindowsHost.TryGet("wmi", out var instances, className))
            {
                throw new ManagementException($"Invalid class \"{className}\"");
            }
            return new ManagementObjectCollection(instances.EnumerateArray().Select(i => new ManagementObject(i)).ToList());
        }

        /// <summary>
        /// Releases nothing: the stand-in holds no resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The instances a query found.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        /// <summary>
        /// The number of instances.
        /// </summary>
        public int Count => _objects.Count;

        /// <inheritdoc/>
        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        /// <summary>
        /// Releases nothing: the stand-in holds no resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A WMI instance's properties.
    /// </summary>
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal ManagementBaseObject(JsonElement instance)
        {
            foreach (var property in instance.EnumerateObject())
            {
                _properties[property.Name] = property.Value.ValueKind switch
                {
                    JsonValueKind.String => property.Value.GetString(),
                    JsonValueKind.Number => property.Value.TryGetUInt64(out var number) ? number : (object)property.Value.GetDouble(),
                    _ => null,
                };
            }
        }

        /// <summary>
        /// The property's value; a property that the instance does not list is not found.
        /// </summary>
        public object this[string propertyName] =>
            _properties.TryGetValue(propertyName, out var value) ? value : throw new ManagementException("Not found");
    }

    /// <summary>
    /// A WMI instance.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(JsonElement instance)
            : base(instance)
        {
        }
    }

    /// <summary>
    /// A WMI failure.
    /// </summary>
    public class ManagementException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagementException"/> class.
        /// </summary>
        public ManagementException(string message)
            : base(message)
        {
        }
    }
}
