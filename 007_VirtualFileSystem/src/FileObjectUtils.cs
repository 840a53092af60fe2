/*
 * Static helpers that look through chains of DecoratedFileObject wrappers to the object
 * underneath, either to get it as an AbstractFileObject or to test whether any layer has a given
 * type. The private constructor keeps the class from being instantiated.
 */
using System;
using VirtualFileSystem.impl;
using VirtualFileSystem.Provider;

namespace VirtualFileSystem
{
    public class FileObjectUtils
    {
        private FileObjectUtils()
        {
        }

        public static AbstractFileObject getAbstractFileObject(IFileObject fileObject)
        {
            object fo = fileObject;
            // Unwraps one layer per pass; a refreshing decorator around another decorator around a
            // file takes two passes to reach the file.
            while (fo is DecoratedFileObject)
            {
                fo = ((DecoratedFileObject)fo).getDecoratedFileObject();
            }
            
            if (fo is AbstractFileObject)
            {
                return (AbstractFileObject)fo;
            }
            else if (fo == null)
            {
                return null;
            }
            else
            {
                // The message names the type of the outermost object passed in, not of the
                // unwrapped one.
                throw new FileSystemException(String.Format(
                    "Object didnt extend from AbstractFileObject. Object \"{0}\"", 
                    fileObject == null ? "null" : fileObject.GetType().FullName));
            }
        }

        public static bool isInstanceOf(IFileObject fileObject, System.Type wantedClass)
        {
            object fo = fileObject;
            while (fo is DecoratedFileObject)
            {
                // Each decorator layer is tested before unwrapping, so asking for a decorator type
                // can match at the first layer.
                if (wantedClass.IsInstanceOfType(fo))
                {
                    return true;
                }
                fo = ((DecoratedFileObject)fo).getDecoratedFileObject();
            }
            
            // A null innermost object never matches.
            if (wantedClass.IsInstanceOfType(fo))
            {
                return true;
            }
            
            return false;
        }
    }
}
