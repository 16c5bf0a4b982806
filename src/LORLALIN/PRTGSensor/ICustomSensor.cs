using System.Collections.Generic;

namespace LORLALIN.PRTGSensor
{
    /// <summary>
    /// Interface for custom sensors.
    /// </summary>
    public interface ICustomSensor
    {
        /// <summary>
        /// Gets the name of the custom sensor
        /// </summary>
        /// <returns>The name. Type:string</returns>
        string Name { get; }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        SensorResult Execute(List<string> parameter);
    }
}
