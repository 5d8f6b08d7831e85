using System;

namespace MiriBex.DigiTorque.Domain
{
    /// <summary>
    /// Thrown for a tag value the domain rules do not know, such as an unknown tool type or unit.
    /// </summary>
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message) : base(message)
        {
        }
    }
}
