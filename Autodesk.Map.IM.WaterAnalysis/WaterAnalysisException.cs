using Autodesk.Map.IM.Exception;
using System;
using System.Runtime.Serialization;

namespace Autodesk.Map.IM.WaterAnalysis
{
    /// <summary>
    /// Base for this plugin's exceptions; every subclass always answers with the Ok response.
    /// </summary>
    [Serializable]
    public abstract class WaterAnalysisException : IndustryModelException
    {
        /// <summary>
        /// Specify custom business logic for the situation in which this exception will only ever be throw with the 'Ok' response.
        /// </summary>
        protected override Response? FixedResponse => Response.Ok;
        /// <summary>
        /// Initializes a new instance of the <see cref="WaterAnalysisException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        protected WaterAnalysisException(string message) : base(message)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="WaterAnalysisException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected WaterAnalysisException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterAnalysisException"/> class with a specified error message and inner exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The instance of the <see cref="System.Exception"/> that is the cause of the current Exception.</param>
        protected WaterAnalysisException(string message, System.Exception innerException) : base(message, innerException)
        {
        }

    }

    [Serializable]
    public class SettingThemeException : WaterAnalysisException
    {
        /// <summary>
        /// Setted theme
        /// </summary>
        public string SettingTheme { get; private set; }

        /// <summary>
        /// SettingTheme is not restored from serialized data, so it is null after deserialization.
        /// </summary>
        protected SettingThemeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        
        public SettingThemeException(string message, string theme) : base(message)
        {
            SettingTheme = theme;
        }
        /// <summary>
        /// When no theme is given, SettingTheme is set to an empty string rather than null.
        /// </summary>
        public SettingThemeException(string message) : this(message, string.Empty)
        {

        }
    }

    [Serializable]
    public class ConnectionIdentiferException : WaterAnalysisException
    {
        /// <summary>
        /// Database Type name
        /// </summary>
        public string DatabaseType { get; private set; }

        /// <summary>
        /// DatabaseType is not restored from serialized data, so it is null after deserialization.
        /// </summary>
        protected ConnectionIdentiferException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ConnectionIdentiferException(string message, string dbType) : base(message)
        {
            DatabaseType = dbType;
        }
        /// <summary>
        /// When no database type is given, DatabaseType is set to an empty string rather than null.
        /// </summary>
        public ConnectionIdentiferException(string message) : this(message, string.Empty)
        {

        }
    }
}
