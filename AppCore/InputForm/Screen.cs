/*
 * Keeps one History (a stack of forms) per root form and a Menu form with one MenuItem per root,
 * and switches, opens and closes forms within those stacks. Changes follow one pattern: Pause
 * hides the visible top form, forms above the target are popped and get Exit, new forms get Enter,
 * and Resume shows the new top form; FormStackChanged then reports the active History.
 * HistoryChanged marks the menu entry of the active root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PerpetualEngine;
using Xamarin.Forms;

namespace AppCore.InputForm
{
    #region BusinessLogic
    public class Screen
    {
        public event Action<History> FormStackChanged = delegate { };
        protected event Action<Form, Form> OnReplace = delegate { };
        protected event Action<Form> OnOpen = delegate { }, OnClose = delegate { };

        public KeepScreenOnManager ScreenOnManager { get; private set; } = new KeepScreenOnManager();

        protected List<History> Histories = new List<History>();
        /// <summary>
        /// Each root gets its own history and menu entry through Replace with a null old root, in
        /// the given order. The first root is then made active; with no roots, History stays null.
        /// </summary>
        public Screen(params Form[] rootForms)
        {

            Menu = new Form("Menu");
            foreach (var f in rootForms)
            {
                Replace(null, f);
            }
            if (rootForms.Any())
                SwitchTo(0);
        }
        /// <summary>
        /// Null until some history is active.
        /// </summary>
        public Form Form { get { return History?.Peek(); } }
        History history;
        public History History
        {
            get
            {
                return history;
            }
            private set
            {
                if (history != value)
                {
                    history = value;
                    HistoryChanged();
                }
            }
        }

        public Form Menu { get; private set; }

        public void GoBack()
        {
            Form.Close();
        }


        /// <summary>
        /// Matches a form anywhere in a stack, not only at the top; null if no history holds it.
        /// </summary>
        public History GetHistory(Form form)
        {
            return Histories.FirstOrDefault(h => h.Contains(form));
        }

        public void SwitchTo(string name, bool switchToRoot = false)
        {
            SwitchTo(Histories.FirstOrDefault(h => h.Root.Name == name)?.Root, switchToRoot);
        }
        public void SwitchToRoot(string name)
        {
            SwitchTo(name, true);
        }

        public void SwitchTo(int historyIndex, bool switchToRoot = false)
        {
            SwitchTo(Histories[historyIndex].Root, switchToRoot);
        }

        /// <summary>
        /// Does nothing if form is already the visible top form. Choosing the active root again
        /// pops it back to its root; another root keeps its stack unless switchToRoot is set.
        /// Example: with A &gt; A1 and B &gt; B1, active on B1, SwitchTo(A) shows A1, while
        /// SwitchTo(A, true) shows A.
        /// </summary>
        public virtual void SwitchTo(Form form, bool switchToRoot = false)
        {
            if (Form == form)
                return;
            Pause();
            if (History?.Root == form)
            {
                ExitSubformsOf(History.Root);
            }
            else
            {
                // Only roots match here; a form deeper in a stack is not found.
                History = Histories.FirstOrDefault(h => h.Root == form);
                if (History == null)
                    throw new Exception("Root form " + form + " not found\n" + this);
                if (switchToRoot == true)
                {
                    ExitSubformsOf(History.Root);
                }

            }
            Resume();
            FormStackChanged(History);

        }

        /// <summary>
        /// Swaps the root of one history, or adds a new history when no history has oldRoot as
        /// root. The old stack is emptied from the top, each form getting Exit, after hiding its
        /// top form if that history is active.
        /// </summary>
        public void Replace(Form oldRoot, Form newRoot)
        {
            History formStack = Histories.FirstOrDefault(h => h.Root == oldRoot);
            if (formStack == null)
            {

                formStack = new History();
                Histories.Add(formStack);
            }
            else
            {
                if (History == formStack)
                {
                    formStack.Peek().Hide();
                }

                while (formStack.Any())
                {
                    formStack.Pop().Exit();
                }
            }
            formStack.Push(newRoot);
            UpdateMenu(oldRoot, newRoot);
            // The new menu entry is marked when its history is the active one.
            HistoryChanged();
            OnReplace(oldRoot, newRoot);
            formStack.Peek().Enter();
            if (History == formStack)
                Resume();
        }

        /// <summary>
        /// Like Replace with no old root, but the menu entry goes to index, which may equal
        /// Menu.Count to append. The history is still added at the end of Histories, so the integer
        /// SwitchTo follows history order, which can differ from menu order.
        /// </summary>
        public void Insert(int index, Form newRoot)
        {
            if( index < 0 || index > Menu.Count )
                throw new ArgumentOutOfRangeException();



            var formStack = new History();
            Histories.Add(formStack);
            formStack.Push(newRoot);
            var newItem = new MenuItem (newRoot.Name, () => {SwitchTo(newRoot);}){ Icon = newRoot.Icon };
            // Keeps the entry's icon in step with later icon changes of the root.
            newRoot.IconChanged += () => newItem.Icon = newRoot.Icon; 
            Menu.Insert( index, newItem );
            OnReplace(null, newRoot);
            formStack.Peek().Enter();
            if (History == formStack)
                Resume();
        }

        /// <summary>
        /// The new entry takes the old one's place by inserting before it and then removing it, so
        /// the menu order is kept; with no match it is appended.
        /// </summary>
        private void UpdateMenu(Form oldRoot, Form newRoot)
        {
            FormItem button = Menu.FirstOrDefault(i => i.Name == oldRoot?.Name);
            var newItem = new MenuItem (newRoot.Name, () => {SwitchTo(newRoot);}){ Icon = newRoot.Icon };
            newRoot.IconChanged += () => newItem.Icon = newRoot.Icon; 
            if (button == null)
            {
                Menu.Add(newItem);
                return;
                
            }
            Menu.Insert(Menu.IndexOf(button), newItem);
            Menu.Remove(button);
        }

        /// <summary>
        /// Entries are matched to the root by name, not by reference.
        /// </summary>
        void HistoryChanged ()
        {
            if (History == null)
                return;
            var root = History.Root;
            foreach (var item in this.Menu.OfType<MenuItem>()) {
                item.IsActive = item.Name == root.Name;
            }
        }

        /// <summary>
        /// Opening from the Menu form switches roots instead of stacking. Otherwise the parent must
        /// be in the active history, and forms above it are exited first. Example: with A &gt; B
        /// &gt; C, Open(A, D) gives A &gt; D after C and B get Exit.
        /// </summary>
        public void Open(Form parentForm, Form newForm)
        {
            if (parentForm == Menu)
            {
                SwitchTo(newForm);
                return;
            }
            if (!History.Contains(parentForm))
            {
                throw new NotImplementedException("Can't open Form in other history\nparentForm.Name = "+parentForm?.GetType().Name+"\nnewForm.Name = "+newForm?.GetType().Name+"\n"+this);

            }
            // Parent is assigned before ExitSubformsOf, which locates the parent through the new
            // form.
            newForm.Parent = parentForm;
            Pause();
            ExitSubformsOf(newForm.ParentForm);
            History.Push(newForm);
            OnOpen(newForm);
            Form.Enter();
            Resume();
            FormStackChanged(History);

        }

        /// <summary>
        /// Pops everything above the form's parent. Only an active history is hidden and re-shown;
        /// in an inactive one the forms are popped without that, still each getting Exit.
        /// </summary>
        public void Close(Form formToClose)
        {
            var history = GetHistory(formToClose);
            if (history == null)
                throw new NotImplementedException("Can't close Form which is in no history\nForm.Name = "+formToClose?.GetType().Name+"\n"+this);
            if (history == History) {
                Pause ();
                ExitSubformsOf (formToClose.ParentForm);
                Resume ();
                OnClose (formToClose);
            } else {
                ExitSubformsOf (formToClose.ParentForm);
            }

            FormStackChanged (History);
        }

        /// <summary>
        /// The form itself stays on top; it must be in some history.
        /// </summary>
        private void ExitSubformsOf(Form form)
        {
            var history = GetHistory(form);
            while (history.Peek() != form)
                history.Pop().Exit();
        }

        /// <summary>
        /// Leaves no active history and an empty menu; a Resume before new roots are added throws.
        /// </summary>
        public virtual void Clear ()
        {
            Pause();
            foreach (var h in Histories) {
                while (h.Any ()) {
                    h.Pop ().Exit ();
                }
            }
            History = null;
            Menu.Clear ();
            Histories.Clear ();
        }

        public Form GetRootForm (string name)
        {
            return Histories.FirstOrDefault (h => h.Root.Name == name)?.Root;
        }
        /// <summary>
        /// Show runs only when the top form is not already shown, so repeated calls do not repeat
        /// it.
        /// </summary>
        public virtual void Resume ()
        {
            if (Form == null)
                throw new Exception("Resuming before initialization is done.");
            if (Form.IsShown == false)
                Form.Show ();
        }
        public virtual void Pause ()
        {
            Form?.Hide ();
        }

        public virtual IDialog ShowAlertMessage( string title, string message, string positiveButton, string negativeButton )
		{
			return null;
		}
		public virtual IDialog ShowAlertMessage( string title, string message, string positiveButton)
		{
			return ShowAlertMessage (title, message, positiveButton, null);
		}
		public virtual IDialog ShowAlertMessage( string title, string message)
		{
			return ShowAlertMessage (title, message, Translate.OK, null);
		}

        public override string ToString()
        {
            var sb = $"Menu Visible = '{Menu?.IsShown}'" + "\n";
            foreach (var h in Histories)
                sb += $"[{(h == History ? "X" : "0")}]" + h + "\n";
            return sb;
        }
    }
    /// <summary>
    /// Root at the bottom; ToString reverses the top-first enumeration, so it prints e.g. Home &gt;
    /// List &gt; Detail.
    /// </summary>
    public class History:Stack<Form> {
        public override string ToString ()
        {
            return string.Join (" > ", this.Select (f => f.Name).Reverse ());
        }

        /// <summary>
        /// Walks Parent links from the top form instead of reading the bottom of the stack.
        /// </summary>
        public Form Root {
            get {
                var cur = base.Peek();
                while (cur.Parent != null) {
                    cur = cur.ParentForm;
                }
                return cur;
            }
        }
    }
    #endregion
}
