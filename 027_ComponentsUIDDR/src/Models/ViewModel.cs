/*
 * Base node of the view-model tree. Each node holds the shared root as Owner and its Parent,
 * raises PropertyChanged, and reports changes upward by calling Parent.OnChildChanged, which
 * repeats until a node with no Parent is reached. The factory helpers create clip, transition, DDR
 * or preset children owned by the same root with this node as parent, add or insert them into the
 * caller's list, then call Init. XML reading and writing, routed prefixes and shortcut handling
 * are virtual defaults that do nothing or return false or empty values for subclasses to replace.
 */
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Components.UI.DDR.Models
{
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public RootViewModel Owner { get; protected set; }

        public ViewModel Parent { get; protected set; }

        public virtual String ShortcutsPrefix { get; set; }

        public ViewModel(RootViewModel owner, ViewModel parent)
        {
            Owner = owner;
            Parent = parent;
            // Init runs inside the base constructor, so an override executes before the derived
            // constructor's own body.
            Init();
        }

        public virtual void Init()
        {
        }

        public ClipModel AddDefaultClip(ICollection<ClipModel> list)
        {
            var m = new ClipModel(Owner, this);
            list.Add(m);

            // The constructor has already called Init once; this call runs it again after the
            // model is in the list, and the other factory helpers do the same.
            m.Init();
            return m;
        }

        public ClipModel AddDefaultTransition(ICollection<ClipModel> list)
        {
            var m = new TransitionModel(Owner, this);

            list.Add(m);
            m.Init();

            return m;
        }

        public DDRModel AddDefaultDDR(ICollection<DDRModel> list)
        {
            var m = new DDRModel(Owner, this);
            list.Add(m);

            m.Init();
            return m;
        }

        public PresetModel AddDefaultPreset(ICollection<PresetModel> list)
        {
            var m = new PresetModel(Owner, this);
            list.Add(m);

            m.Init();
            return m;
        }

        public ClipModel InsertDefaultClip(int index, IList<ClipModel> list)
        {
            var m = new ClipModel(Owner, this);

            list.Insert(index, m);
            m.Init();

            return m;
        }

        public ClipModel InsertDefaultTransition(int index, IList<ClipModel> list)
        {
            var m = new TransitionModel(Owner, this);

            list.Insert(index, m);
            m.Init();

            return m;
        }

        /// <summary>
        /// An out-of-range index returns false and leaves the list untouched, e.g. index 3 on a
        /// three-item list.
        /// </summary>
        public bool RemoveFromList<T>(int index, IList<T> list) where T : ViewModel
        {
            if (index < 0 || index >= list.Count)
                return false;

            list.RemoveAt(index);
            return true;
        }

        public virtual string GetRoutedPrefix(int index)
        {
            return String.Empty;
        }

        protected void NotifyPropertyChanged(String prop, bool serialize = false)
        {
            // A null or empty name raises nothing and skips Changed, even when serialize is true.
            if (String.IsNullOrEmpty(prop))
                return;

            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));

            if (serialize)
                this.Changed();
        }

        public virtual bool IsRoutedPrefixEnabled(int index)
        {
            return false;
        }

        protected virtual void RegisterList<T>(ThreadSafeObservableCollection<T> list)
        {
            // Every add, remove or replace in a registered list counts as a change of this node
            // and travels up through Changed.
            list.CollectionChanged += ProcessCollectionChanged;
        }

        protected virtual void ProcessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Changed();
        }

        protected virtual void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {
        }

        public virtual bool GetXML(System.Xml.Linq.XElement elm)
        {
            return false;
        }

        public virtual void SetXML(System.Xml.Linq.XElement elm)
        {
        }

        internal void OnChildChanged()
        {
            Changed();
        }

        /// <summary>
        /// Passes the change up one level; the chain ends at a node with no Parent, where a
        /// subclass override can act.
        /// </summary>
        protected virtual void Changed()
        {
            if (Parent != null)
                Parent.OnChildChanged();
        }
    }
}
