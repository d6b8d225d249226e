/*
 * Adds editing with undo to a model view model, both as IEditableObject methods and as three Prism
 * commands. BeginEdit copies the model into a fresh T with AutoMapper, CancelEdit copies that
 * snapshot back onto the model, and EndEdit keeps the changes and drops the snapshot. IsInEditMode
 * is the shared state that each can-execute check reads, and changes to it refresh all three
 * commands.
 */
using System.ComponentModel;
using System.Windows.Input;
using AutoMapper;
using ALMETO.Core;
using Microsoft.Practices.Prism.Commands;

namespace ALMETO.Infrastructure.ViewModels
{
    public class EditableModelViewModel<T> : ModelViewModel<T>, IEditableViewModel, IEditableObject where T : ModelBase, new()
    {
        /// <summary>
        /// Snapshot of the model taken at BeginEdit; it is null before the first edit and after
        /// EndEdit.
        /// </summary>
        private T _cache;
        private bool _isInEditMode;

        public EditableModelViewModel(T modelObject) : this(modelObject, false)
        {
        }

        public EditableModelViewModel(T modelObject, bool isInEditMode)
            : base(modelObject)
        {
            BeginEditCommand = new DelegateCommand(BeginEdit, CanBeginEdit);
            CancelEditCommand = new DelegateCommand(CancelEdit, CanCancelEdit);
            EndEditCommand = new DelegateCommand(EndEdit, CanEndEdit);

            if (isInEditMode)
            {
                BeginEdit();
            }
        }

        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            protected set { this.SetAndRaiseIfNecessary(ref _isInEditMode, value, OnIsInEditModeChanged); }
        }

        /// <summary>
        /// Makes bound controls re-query all three can-execute checks; the casts hold because the
        /// constructor assigns DelegateCommand instances.
        /// </summary>
        private void OnIsInEditModeChanged(bool oldValue, bool newValue)
        {
            ((DelegateCommand) BeginEditCommand).RaiseCanExecuteChanged();
            ((DelegateCommand) CancelEditCommand).RaiseCanExecuteChanged();
            ((DelegateCommand) EndEditCommand).RaiseCanExecuteChanged();
        }

        #region BeginEditCommand

        public ICommand BeginEditCommand { get; private set; }

        protected virtual bool CanBeginEdit()
        {
            return !IsInEditMode;
        }

        public virtual void BeginEdit()
        {
            if (!CanBeginEdit())
            {
                return;
            }

            // The flag is set before the snapshot is taken, so the commands refresh first; a
            // second BeginEdit while editing returns at the guard and keeps the first snapshot.
            IsInEditMode = true;

            _cache = new T();
            Mapper.DynamicMap(ModelObject, _cache);
        }

        #endregion

        #region CancelEditCommand

        public ICommand CancelEditCommand { get; private set; }

        protected virtual bool CanCancelEdit()
        {
            return IsInEditMode;
        }

        public virtual void CancelEdit()
        {
            if (!CanCancelEdit())
            {
                return;
            }

            IsInEditMode = false;
            // Copies the snapshot's mapped members back onto the live model, undoing changes made
            // since BeginEdit.
            Mapper.DynamicMap(_cache, ModelObject);
        }

        #endregion

        #region EndEditCommand

        public ICommand EndEditCommand { get; private set; }

        protected virtual bool CanEndEdit()
        {
            return IsInEditMode;
        }

        public virtual void EndEdit()
        {
            if (!CanEndEdit())
            {
                return;
            }

            IsInEditMode = false;

            _cache = null;
        }

        #endregion
    }
}
