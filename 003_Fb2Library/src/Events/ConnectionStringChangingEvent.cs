using System.ComponentModel;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс указывает на публикацию информации перед изменением строки соединения.
    /// Для прерывания изменения строки соединения необходимо установить для свойства <see cref="CancelEventArgs.Cancel"/> объекта 
    /// <see cref="ConnectionStringChangingEvent"/> значение <c>True</c>.
    /// </summary>
    public class ConnectionStringChangingEvent : CompositePresentationEvent<CancelEventArgs> { }
}
