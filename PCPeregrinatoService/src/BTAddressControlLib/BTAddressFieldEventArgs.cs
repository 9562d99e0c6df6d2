using System;

namespace BTAddressControlLib {
    /// <summary>
    /// Reports which field of the address entry changed and its new text; neither value is
    /// validated.
    /// </summary>
    public class FieldChangedEventArgs : EventArgs {
        private int _fieldIndex;
        private string _text;

      public int FieldIndex
      {
        get { return _fieldIndex; }
        set { _fieldIndex = value; }
      }

      public string Text
      {
        get { return _text; }
        set { _text = value; }
      }

    }

	// This is meant to be a local class
	// Which means that other code *WITHIN* our assembly can use it
	// But external assemblies - which are consumers of our library - shouldn't be allowed.
	// So we mark it explicitly as internal
	internal class CedeFocusEventArgs : EventArgs {
        private int _fieldIndex;
        private Action _action;
        private Direction _direction;
        private Selection _selection;

		public int FieldIndex {
			set { _fieldIndex = value; }
            get { return _fieldIndex; }
		}
		public Action Action {
			set { _action = value; }
            get { return _action; }
		}
		public Direction Direction {
			set { _direction = value; }
            get { return _direction; }
		}
        public Selection Selection
        {
            set { _selection = value; }
            get { return _selection; }
        }
	}
	/// <summary>
	/// Same shape as FieldChangedEventArgs but internal, so it stays out of the library's public
	/// surface.
	/// </summary>
	internal class TextChangedEventArgs : EventArgs {
        private int _fieldIndex;
        private string _text;
		
      public int FieldIndex
      {
        get { return _fieldIndex; }
        set { _fieldIndex = value; }
      }

      public string Text
      {
        get { return _text; }
        set { _text = value; }
      }

	}
}
