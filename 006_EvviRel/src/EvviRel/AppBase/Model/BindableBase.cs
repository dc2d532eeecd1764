using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.WeakEvents;
using Newtonsoft.Json;
using WeakEvent = EvviRel.AppBase.WeakEvents.SmartWeakEvent<System.ComponentModel.PropertyChangedEventArgs>;

namespace EvviRel.AppBase.Model;

/// <summary>
/// Propósito do singleton é possibilitar o envio de notificações de
/// propriedades agrupadas em uma unica instância, ao inves de utilizar
/// uma variavel estáctica para controlar isso em cada instancia de
/// MappedTable fazendo com que tenha uma manipulação em cada instancia
/// ao inves de uma unica no singleton.
/// </summary>
public class BindNotificationManager
{
    public static BindNotificationManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new BindNotificationManager();
            }

            return _Instance;
        }
    }


    private static BindNotificationManager _Instance = null;

    /// <summary>
    /// Lista de threads que estão trabalhando com propriedades que não devem ter seu NotifyPropertyChanged 
    /// chamado.
    /// </summary>
    private HashSet<int> _ThreadNoPropertyNotify = new HashSet<int>();


    public void SuspendPropertyNotificationsForThread()
    {
        lock (_ThreadNoPropertyNotify)
        {

            _ThreadNoPropertyNotify.Add(System.Environment.CurrentManagedThreadId);
        }
    }

    public void ResumePropertyNotificationsForThread()
    {
        lock (_ThreadNoPropertyNotify)
        {
            _ThreadNoPropertyNotify.Remove(System.Environment.CurrentManagedThreadId);
        }
    }

    public bool NotificationSuspendedForThread()
    {
        lock (_ThreadNoPropertyNotify)
        {
            return _ThreadNoPropertyNotify.Contains(System.Environment.CurrentManagedThreadId);
        }
    }
}

/// <summary>
/// Base for observable models. Events are dropped while IsPropertyChangedDisabled is set or while
/// the current thread is suspended, and they are queued while postponed.
/// </summary>
public abstract class BindableBase : INotifyPropertyChanged
{
    protected WeakEvent _WEPropertyChanged = new WeakEvent();

    private bool _IsPropertyChangedDisabled = false;

    [JsonIgnore]
    [Transient]
    public bool IsPropertyChangedDisabled
    {
        get => _IsPropertyChangedDisabled;
        set => _IsPropertyChangedDisabled = value;
    }

    public event EventHandler<PropertyChangedEventArgs> PropertyChanged
    {
        // The public event uses Add, while the INotifyPropertyChanged path uses ForceAdd; the two
        // registration routes can behave differently.
        add => _WEPropertyChanged.Add(value);
        remove => _WEPropertyChanged.Remove(value);
    }

    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
        add => _WEPropertyChanged.ForceAdd(value);
        remove => _WEPropertyChanged.Remove(value);
    }

    private void RaiseEvent(PropertyChangedEventArgs args)
    {
        if (IsPropertyChangedDisabled)
            return; //para a geração de eventos caso IsPropertyChangedDisabled == true
        if (BindNotificationManager.Instance.NotificationSuspendedForThread())
            return;
        _WEPropertyChanged.Raise(this, args, true);
    }

    /// <summary>
    /// Definitions should follow this template:
    /// set { SetProperty(ref _number, value);  }
    /// </summary>
    protected virtual bool SetProperty<T>(
        ref T storage,
        T value,
        [CallerMemberName] string propertyName = null)
    {
        // Equal values neither store nor notify, and the method returns false. A changed value
        // returns true even when the notification is suppressed.
        if (EqualityComparer<T>.Default.Equals(storage, value))
            return false;

        storage = value;

        // These checks are repeated in OnPropertyChanged and RaiseEvent because OnPropertyChanged
        // and the event can also be called directly.
        if (IsPropertyChangedDisabled)
            return true; //para a geração de eventos caso IsPropertyChangedDisabled == true

        if (BindNotificationManager.Instance.NotificationSuspendedForThread())
            return true;

        OnPropertyChanged(propertyName);

        return true;
    }


    public virtual void OnPropertyChanged(string propertyName = null)
    {
        if (_WEPropertyChanged == null)
            return; // Avoids unnecessary field use and addition from the adapters
        if (IsPropertyChangedDisabled)
            return; //para a geração de eventos caso IsPropertyChangedDisabled == true
        if (BindNotificationManager.Instance.NotificationSuspendedForThread())
            return;
        // While postponed, names collect in a set, so several changes to one property give a
        // single event when released.
        if (PropertyChangedPostponed)
        {
            populatePendingPropertyChange(propertyName);
        }
        else
        {
            RaiseEvent(new PropertyChangedEventArgs(propertyName));
        }
    }

    [JsonIgnore]
    private bool _PropertyChangedPostponed;

    /// <summary>
    /// Indica se deve retornar false para todas os OnPropertyChanged
    /// repassados até que seja chamado NotifyAllPropertyChangesPosponed
    /// </summary>
    [JsonIgnore]
    [Transient]
    public bool PropertyChangedPostponed
    {
        get
        {
            lock (_PendingProperties)
            {
                return _PropertyChangedPostponed;
            }
        }
    }


    /// <summary>
    /// Indica que agora no modo postponed, deve retornar false em todas as OnPropertyChanged
    /// e coletar a lista dos nomes das propriedades para sim dispara-las quando solicitado
    /// em NotifyAllPropertyChangesPosponed
    /// </summary>
    public void WaitPropertyChangesPostponed()
    {
        lock (_PendingProperties)
        {
            if (_PropertyChangedPostponed)
                return;
            _PropertyChangedPostponed = true;
        }
    }

    /// <summary>
    /// Independente de qualquer coisa, dispara para todas as propriedades solicitadas
    /// enquanto estava no estado de PropertyChangePostponed
    /// </summary>
    public void NotifyAllPropertyChangesPosponed()
    {
        // Names are copied and the set cleared under the lock, and the events are raised after the
        // lock is released. Handlers can then postpone or set properties without deadlock.
        List<string> properties = new List<string>();

        lock (_PendingProperties)
        {
            if (!_PropertyChangedPostponed)
            {
                // A call when not postponed does nothing unless names are still pending, for
                // example added between the flag reset and the copy; those are flushed and the
                // call is logged as an error.
                if (!_PendingProperties.Any())
                    return;
                Logger.error("DETECTED DOUBLE CALL OF NotifyAllPropertyChangesPosponed. NOTIFYING PROPERTIES WILL BE ENSURED BUT POSSIBLY PENDING PROPERTIES WILL BE NOTIFIED MULTIPLE TIMES.");
            }

            _PropertyChangedPostponed = false;

            properties.AddRange(_PendingProperties);
            _PendingProperties.Clear();
        }

        foreach (var property in properties)
        {
            // Goes back through OnPropertyChanged, so events are still dropped if notifications
            // are disabled or the thread is suspended at this point.
            OnPropertyChanged(property);
        }
    }


    /// <summary>
    /// Also serves as the lock object for the postponed flag; it must never be reassigned.
    /// </summary>
    [JsonIgnore]
    private HashSet<string> _PendingProperties = new HashSet<string>();

    /// <summary>
    /// Inclui a propriedade para notificação futura
    /// </summary>
    private void populatePendingPropertyChange(string property)
    {
        lock (_PendingProperties)
        {
            _PendingProperties.Add(property);
        }
    }

    /// <summary>
    /// Retorna true caso possua algum listener no _WEPropertyChange, pode ser utilizado para avaliações do tamanho das telas
    /// por exemplo, que em alguns casos estão criando nodes/items para serem mostrados na tela, mesmo que estes não sejam
    /// mostrados, devido a ninguém estar escutando os eventos de mudança nestes objetos na tela.
    /// </summary>
    public bool hasPropertyChangeSubscribers()
    {
        return _WEPropertyChanged == null ? false : _WEPropertyChanged.HasEventEntries();
    }
}
