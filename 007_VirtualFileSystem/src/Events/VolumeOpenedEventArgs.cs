/*
 * Event data that carries the volume file object handed to its constructor.
 */
using System;

namespace VirtualFileSystem.Events
{
    public class VolumeOpenedEventArgs : EventArgs
    {
        private readonly IFileObject volume;

        public VolumeOpenedEventArgs(IFileObject volume)
        {
            // Null is rejected here, so the Volume property never returns null.
            if (volume == null)
            {
                throw new ArgumentNullException("volume");
            }
            this.volume = volume;
        }

        public IFileObject Volume
        {
            get { return volume; }
        }
    }
}
