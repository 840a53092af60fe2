/*
 * Exposes an updates configuration section as typed properties, stored through the base wrapper's
 * GetValue and SetValue under StringTable key names. A single stored mode value backs both
 * CheckEveryStart and Interval, and a single stored timestamp backs LastChecked and the derived
 * LastCheck. OnPropertyChanged passes a change to either stored key on as notifications for the
 * dependent names.
 */
using System;
using Fb2Library.Config;

internal sealed class UpdatesConfigWrapper : ConfigSectionWrapper
{
    private readonly UpdatesConfigSection configSection;

    public bool CheckEveryStart
    {
        get
        {
            return (UpdatesCheckMode)base.GetValue(StringTable.Get(2004211065)) == UpdatesCheckMode.CheckEveryStart;
        }
        set
        {
            // Setting false writes nothing and leaves the mode unchanged; to switch modes, set the
            // other property to true.
            if (value)
            {
                base.SetValue(StringTable.Get(2004211065), UpdatesCheckMode.CheckEveryStart);
            }
        }
    }

    public bool Interval
    {
        get
        {
            return (UpdatesCheckMode)base.GetValue(StringTable.Get(2004211065)) == UpdatesCheckMode.Interval;
        }
        set
        {
            if (value)
            {
                base.SetValue(StringTable.Get(2004211065), UpdatesCheckMode.Interval);
            }
        }
    }

    public TimeSpan? LastCheck
    {
        get
        {
            // DateTime subtraction ignores Kind, so the stored value is treated as UTC. Example: a
            // stored 08:00 with the current time 10:30 UTC gives 02:30:00, and a value that was
            // never stored gives null.
            DateTime utcNow = DateTime.UtcNow;
            DateTime? dateTime = (DateTime?)base.GetValue(StringTable.Get(2004211106));
            if (!dateTime.HasValue)
            {
                return new TimeSpan?();
            }
            return new TimeSpan?(utcNow - dateTime.GetValueOrDefault());
        }
    }

    public DateTime? LastChecked
    {
        get
        {
            return (DateTime?)base.GetValue(StringTable.Get(2004211106));
        }
        set
        {
            base.SetValue(StringTable.Get(2004211106), value);
        }
    }

    public string UpdateChannel
    {
        get
        {
            return (string)base.GetValue(StringTable.Get(2004211085));
        }
        set
        {
            base.SetValue(StringTable.Get(2004211085), value);
        }
    }

    public UpdatesConfigWrapper(UpdatesConfigSection configSection)
        : base(configSection)
    {
        if (configSection == null)
        {
            // The base constructor has already received this argument before this check runs.
            throw new ArgumentNullException(StringTable.Get(2004211097));
        }
        this.configSection = configSection;
    }

    protected override void OnPropertyChanged(string propertyName)
    {
        string name = propertyName;
        if (name == null)
        {
            return;
        }
        // A change to the mode key raises two further notifications, and a change to the timestamp
        // key raises one. Any other name, or null, raises none.
        if (!(name == StringTable.Get(2004211065)))
        {
            if (!(name == StringTable.Get(2004211106)))
            {
                return;
            }
        }
        else
        {
            base.NotifyPropertyChanged(StringTable.Get(2004211189));
            base.NotifyPropertyChanged(StringTable.Get(2004211151));
            return;
        }
        base.NotifyPropertyChanged(StringTable.Get(2004211166));
    }
}
