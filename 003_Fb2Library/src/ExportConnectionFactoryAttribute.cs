/*
 * Marks a class as a MEF export of IConnectionFactory. Because of MetadataAttribute, its public
 * properties (provider name, file extensions and two types) are published as export metadata that
 * importers can read.
 */
using System.ComponentModel.Composition;
using System;

namespace Fb2Library {
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportConnectionFactoryAttribute : ExportAttribute {
        private readonly string providerName;

        public ExportConnectionFactoryAttribute(string providerName) : base(typeof(Data.IConnectionFactory)) {
            // An empty provider name also throws ArgumentNullException, not ArgumentException.
            if(string.IsNullOrEmpty(providerName)) throw new ArgumentNullException("providerName");
            this.providerName = providerName;
        }
        public string ProviderName {
            get {
                return this.providerName;
            }
        }
        public String[] Extensions { get; set; }
        public Type ConnectionSettings { get; set; }
        public Type CreateDbOptions { get; set; }
    }
}
