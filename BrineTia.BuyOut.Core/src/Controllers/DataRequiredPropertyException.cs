namespace BrineTia.BuyOut.Core.Controllers
{
    /// <summary>
    /// Represents the exception that is thrown when a required data property 
    /// is not set.
    /// </summary>
    public class DataRequiredPropertyException : DataValidationException
    {   
        /// <summary>
        /// Initializes a new instance of the DataRequiredPropertyException class
        /// with a specified message describing the error and the related data 
        /// property.
        /// </summary>
        /// <param name="message">The description of the error.</param>
        /// <param name="propertyName">The name of the property pertaining to the error.</param>
        public DataRequiredPropertyException(string message, string propertyName)
            : base(message, propertyName)
        {
        }
    }
}
