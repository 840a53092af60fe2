/*
 * Gives access to the storage service through a single read-only property.
 */
using System;
using System.ComponentModel.Composition;
using Fb2Library.Services;

namespace Fb2Library.Providers
    {
    public interface IServiceProvider
        {

        IStorageService Storage { get; }
        }

    }
