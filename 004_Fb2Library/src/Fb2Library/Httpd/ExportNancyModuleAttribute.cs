/*
 * Marks a Nancy module class as a MEF export under the Nancy.NancyModule contract and carries the
 * module's concrete Type as export metadata through INancyModuleExport.
 */
using System;
using System.ComponentModel.Composition;

namespace Fb2Library.Httpd
{
    /// <summary>
    /// Marks Nancy Module as exprotable MEF component.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportNancyModuleAttribute : ExportAttribute, INancyModuleExport
    {
        private readonly Type moduleType;

        /// <summary>
        /// The contract is always NancyModule, so importers find every marked class under one
        /// contract and tell them apart by ModuleType.
        /// </summary>
        public ExportNancyModuleAttribute(Type moduleType)
            : base(typeof(Nancy.NancyModule))
        {
            if (moduleType == null)
                throw new ArgumentNullException("moduleType");
            this.moduleType = moduleType;
        }

        public Type ModuleType
        {
            get { return moduleType; }
        }
    }
}
