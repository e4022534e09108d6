/*
 * Holds the single open document and raises ProjectChanged on every assignment, even a repeat of
 * the same value or null. NotifyProjectChanged raises the same event for edits made inside the
 * document without replacing it.
 */
using System;
using PME.Storage.FileModels;

namespace UPMX.Explorer.Services
{
    public class ProjectSession
    {
        private UpmxDocument? _currentDocument;

        public UpmxDocument? CurrentDocument
        {
            get => _currentDocument;
            set
            {
                _currentDocument = value;
                ProjectChanged?.Invoke();
            }
        }

        public bool HasProject => CurrentDocument != null;

        public event Action? ProjectChanged;

        public void NotifyProjectChanged()
        {
            ProjectChanged?.Invoke();
        }
    }
}
