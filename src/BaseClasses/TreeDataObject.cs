/*
 * A node for a hierarchical tree: each holds an id, a display name, a level, its parent's code and
 * its own code, plus whether a check box is shown and whether it is checked. Everything is fixed
 * at construction except checkyn. Child nodes go into Children, an ObservableCollection the
 * constructor creates empty, so anything bound to it sees additions and removals.
 */
using System.Collections.ObjectModel;
using System.Windows;

namespace ELVONIX.BaseClasses
{
    public class TreeDataObject
    {
        private int _id;
        /// <summary>
        /// A private auto-property used as the plain backing store for name.
        /// </summary>
        private string _name
        {
            get;
            set;
        } 
        private int _lv;
        private int _parent_code;
        private string _self_code;
        private bool _checkyn
        {
            get;
            set;
        } 
        private Visibility _checkview;
        private ObservableCollection<TreeDataObject> _children;


        /// <summary>
        /// checkview defaults to Collapsed, so the check box stays hidden unless a caller passes
        /// another value.
        /// </summary>
        public TreeDataObject(int id, string name, int lv, int parent_code, string self_code, Visibility checkview = Visibility.Collapsed, bool checkyn = false)
        {
            this._id = id;
            this._name = name;
            this._lv = lv;
            this._parent_code = parent_code;
            this._self_code = self_code;
            this._checkview = checkview;
            this._checkyn = checkyn;
            this._children = new ObservableCollection<TreeDataObject>();
        }

        #region Data

        public int Id
        {
            get { return this._id; }
        }

        public string name
        {
            get { return this._name; }
        }
        public int lv
        {
            get { return this._lv; }
        }
        public int parent_code
        {
            get { return this._parent_code; }
        }
        public string self_code
        {
            get { return this._self_code; }
        }
        public bool checkyn
        {
            get { return this._checkyn; }
           set { this._checkyn = value;}
        }
        public Visibility checkview
        {
            get { return this._checkview; }
        }

        public ObservableCollection<TreeDataObject> Children
        {
            get { return this._children; }
        }
        #endregion
    }
}
