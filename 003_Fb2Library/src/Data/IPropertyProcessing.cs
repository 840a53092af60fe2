using System;

namespace Fb2Library.Data
{
    /// <summary>
    /// An entity that adjusts a column's value before it is written; the processor returned gives
    /// the value to write.
    /// </summary>
    public interface IPropertyProcessing
    {
        Func<string> GetProcessor(PropertyProcessingContext context, string value);
    }
}
