/*
 * Hosts the main window of a project-memory explorer: a project tree on one side and a single-view
 * editor panel that menu handlers fill with one view at a time. Handlers read the open project
 * from a shared ProjectSession, and tree, graph and view events all funnel into the inspector
 * service. Opening a file falls back first to a temporary file, then to a backup, before reporting
 * an error. AI providers are registered once at startup, listed in a menu, and given stored
 * credentials before use. Every create or edit action first passes a read-only-mode check.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PME.AI;
using Microsoft.Win32;
using PME.Repositories;
using PME.Services.Projects;
using PME.Storage.FileModels;
using UPMX.Explorer.Dialogs;
using UPMX.Explorer.Services;
using UPMX.Explorer.Views;
using UPMX.Explorer.Views.Graph;
using PME.Relationships;
using PME.AI.Providers;
using PME.Services;

namespace UPMX.Explorer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set together with _session.CurrentDocument by NewProjectMenuItem_Click and
        /// OpenLoadedProject. SaveMenuItem_Click reads this field while the other handlers read the
        /// session, so both must be assigned together whenever the project changes.
        /// </summary>
        private UpmxDocument? _currentDocument;
        /// <summary>
        /// Assigned in the constructor and never cleared in this class; handlers still null-check
        /// it before building AI views.
        /// </summary>
        private AIService? _aiService;
        private AIProviderManager? _aiProviderManager;

        /// <summary>
        /// Shared with every view the window creates, so they all see the same CurrentDocument and
        /// its ProjectChanged notifications.
        /// </summary>
        private readonly ProjectSession _session = new();

        private readonly InspectorService _inspectorService = new();

        private readonly PME.Services.Knowledge.KnowledgeService _knowledgeService = new();

        private readonly ProjectExplorerService _explorerService = new();

        private readonly PME.Services.LicenseService _licenseService = new();


        private readonly AISettingsService _aiSettingsService = new();

        private readonly AIProviderRegistry _aiRegistry = new();

        /// <summary>
        /// Credentials entered through AICredentialsMenuItem_Click are kept here by provider name,
        /// and TestAI_Click reads them back before each test call.
        /// </summary>
        private readonly AIProviderCredentialStore _aiCredentialStore = new();

        public MainWindow()
        {
            InitializeComponent();

            // Providers must be registered before the manager, the service and the provider menu
            // are built, because all three read from _aiRegistry.
            _aiRegistry.Register(new MockAIProvider());
            _aiRegistry.Register(new OpenAIProvider());
            _aiRegistry.Register(new GeminiProvider());
            _aiRegistry.Register(new ClaudeProvider());

            // The loaded settings go to the provider manager, and AIProviderMenuItem_Click saves
            // the manager's Settings again after each selection.
            var aiSettings = _aiSettingsService.Load();

            _aiProviderManager = new AIProviderManager(
                _aiRegistry,
                aiSettings);

            _aiService = new AIService(_aiRegistry);

            BuildAIProviderMenu();
            // Rename and delete raise ProjectChanged through NotifyProjectChanged, which lands
            // here and redraws the tree, and the graph if it is showing.
            _session.ProjectChanged += RefreshProjectTree;
            ProjectTree.SelectedItemChanged += ProjectTree_SelectedItemChanged;
            // SelectedItemChanged does not fire when the already selected node is clicked again,
            // so mouse-up also opens the inspector; a user can then return to a node's inspector
            // after another view has replaced it.
            ProjectTree.MouseLeftButtonUp += ProjectTree_MouseLeftButtonUp;

            ShowWelcomeView();
        }
        private void ProjectKnowledgeSearchMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            // The view gets the whole session instead of a document, so it reads whichever project
            // is current at the time.
            var view = new KnowledgeSearchView(
        _session);

            // Choosing a search result swaps the search view for the inspector of that object in
            // the same editor panel.
            view.OpenInspectorRequested += selectedObject =>
            {
                _inspectorService.ShowInspector(
            EditorPanel,
            _session,
            selectedObject);
            };

            // The editor panel shows exactly one view: every handler clears it before adding its
            // own.
            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }

        private void RelevantProjectContextMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            // Both AI objects are set in the constructor, but this check keeps the view from being
            // built with a missing dependency.
            if (_aiService == null || _aiProviderManager == null)
            {
                MessageBox.Show("AI services are not available.");
                return;
            }

            var view = new RelevantContextView(
        _session,
        _aiService,
        _aiProviderManager,
        _aiCredentialStore);

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }

        private void ExportAIContinuationMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            var view = new AIContinuationExportView(
        _session);

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }

        private void ProjectDashboardMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            var view = new ProjectDashboardView(_session);

            // The dashboard's navigation requests call the same menu handlers, so they keep the
            // same no-project checks and view setup as the menu items.
            view.OpenKnowledgeGraphRequested += () =>
            {
                KnowledgeGraphMenuItem_Click(this, new RoutedEventArgs());
            };

            view.OpenContinuationContextRequested += () =>
            {
                ContinuationContextMenuItem_Click(this, new RoutedEventArgs());
            };

            view.OpenInspectorRequested += selectedObject =>
            {
                _inspectorService.ShowInspector(
            EditorPanel,
            _session,
            selectedObject);
            };

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }

        private void ImportDocumentMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            // Import changes project memory, so in read-only mode it stops here before any view is
            // shown.
            if (!EnsureWriteAccess())
            {
                return;
            }

            var view = new Views.DocumentImportView(
        _session);

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }

        private void ImportImageMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            // The write check comes before the project check, so in read-only mode the user sees
            // the read-only notice even when no project is open.
            if (!EnsureWriteAccess())
            {
                return;
            }

            if (_session.CurrentDocument == null)
            {
                MessageBox.Show(
            "No project is open.");

                return;
            }

            var view = new ImageImportView(
        _session);

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }

        private void ProjectTree_MouseLeftButtonUp(
    object sender,
    MouseButtonEventArgs e)
        {
            var item = ProjectTree.SelectedItem as TreeViewItem;

            if (item == null)
            {
                return;
            }

            // Tag holds whatever object ProjectExplorerService attached to the node; the inspector
            // service receives it unchanged, whatever its type.
            _inspectorService.ShowInspector(
        EditorPanel,
        _session,
        item.Tag);
        }

        private void ImportAIKnowledgeMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (!EnsureWriteAccess())
            {
                return;
            }
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            var view = new AIKnowledgeImportView(
        _session);

            EditorPanel.Children.Clear();
            EditorPanel.Children.Add(view);
        }

        private void ProjectKnowledgePromptMenuItem_Click(
            object sender,
            RoutedEventArgs e)
        {
            // Unlike the other knowledge views, this one takes no session and no open project is
            // required.
            var view = new AIExchangePromptView();

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }

        private void ContinuationContextMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            var view = new ContinuationContextView(
        _session);

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(view);
        }
        /// <summary>
        /// Builds one menu item per registered provider; the provider name is both the label and
        /// the Tag that AIProviderMenuItem_Click uses to select it.
        /// </summary>
        private void BuildAIProviderMenu()
        {
            // Clearing first means calling this again does not add duplicate entries.
            AIProviderMenu.Items.Clear();

            foreach (var provider in _aiRegistry.Providers)
            {
                var item = new MenuItem
                {
                    Header = provider.Name,
                    Tag = provider.Name
                };


                item.Click += AIProviderMenuItem_Click;

                AIProviderMenu.Items.Add(item);
            }
        }

        /// <summary>
        /// Selecting a provider updates the manager and saves its settings at once, so the choice
        /// is written out without a separate save step.
        /// </summary>
        private void AIProviderMenuItem_Click(
            object sender,
            RoutedEventArgs e)
        {
            if (sender is not MenuItem item)
            {
                return;
            }

            // Only items built by BuildAIProviderMenu carry a string Tag; any other sender is
            // ignored.
            if (item.Tag is not string name)
            {
                return;
            }

            _aiProviderManager?.SelectProvider(name);

            if (_aiProviderManager is not null)
            {
                _aiSettingsService.Save(
                    _aiProviderManager.Settings);
            }

            MessageBox.Show(
                $"AI Provider: {name}");
        }

        /// <summary>
        /// Sends a fixed prompt through the selected provider and shows its reply, or the exception
        /// message if the call throws. async void is the usual form for an event handler, and the
        /// catch below keeps provider errors from escaping the handler.
        /// </summary>
        private async void TestAI_Click(
            object sender,
            RoutedEventArgs e)
        {
            var provider =
                _aiProviderManager?.GetSelectedProvider();

            if (provider is null)
            {
                MessageBox.Show(
                    "No AI provider selected.");

                return;
            }


            // Providers that need no credential skip this block. Those that need one must have an
            // entry in the store, and the stored value is applied again on every test so a
            // credential saved through the credentials dialog is always used.
            if (provider.RequiresCredential)
            {
                if (!_aiCredentialStore.HasCredential(provider.Name))
                {
                    MessageBox.Show(
                        $"{provider.Name} requires credentials before it can be used.");

                    return;
                }

                var credential =
                    _aiCredentialStore.GetCredential(provider.Name);

                // A stored value that is empty or whitespace is not applied; the call below then
                // goes ahead with whatever credential the provider already holds.
                if (!string.IsNullOrWhiteSpace(credential))
                {
                    provider.SetCredential(credential);
                }
            }

            try
            {
                var result = await provider.GenerateAsync(
                    "Hello UPMXS");

                MessageBox.Show(result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
        "AI test failed.\n\n" +
        ex.Message,
        "AI Test",
        MessageBoxButton.OK,
        MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates a new project from the name and author entered in the dialog and makes it the
        /// open project; an unsaved project that was already open is replaced without a prompt.
        /// </summary>
        private void NewProjectMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!EnsureWriteAccess())
            {
                return;
            }

            var dialog = new NewProjectWindow
            {
                Owner = this
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // The new document holds only the created project and has no file path; it is first
            // written when SaveMenuItem_Click asks for a location.
            var service = new ProjectService();

            var project = service.CreateProject(
                dialog.ProjectName,
                dialog.Author);

            var document = new UpmxDocument
            {
                Project = project
            };

            // Both references are updated here, matching OpenLoadedProject, because Save reads the
            // field and every other handler reads the session.
            _currentDocument = document;
            _session.CurrentDocument = document;

            _explorerService.DisplayProject(
                ProjectTree,
                document);

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(
                new ProjectEditorView());


        }


        /// <summary>
        /// Shows the inspector for the node that became selected. When the selection is cleared,
        /// SelectedItem is null and nothing changes.
        /// </summary>
        private void ProjectTree_SelectedItemChanged(
            object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            var item = ProjectTree.SelectedItem as TreeViewItem;

            if (item == null)
            {
                return;
            }

            _inspectorService.ShowInspector(
        EditorPanel,
        _session,
        item.Tag);
        }



        /// <summary>
        /// Asks for a target file each time, suggesting the project name, and writes through the
        /// JSON repository. Any exception is reported, and the open document stays in memory either
        /// way.
        /// </summary>
        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (!EnsureWriteAccess())
            {
                return;
            }

            if (_currentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            // The suggested file name comes straight from Project.Name; DefaultExt adds ".upmx"
            // when the user types a name without an extension.
            var dialog = new SaveFileDialog
            {
                Filter = "UPMXS Project (*.upmx)|*.upmx",
                DefaultExt = ".upmx",
                FileName = _currentDocument.Project.Name
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var repository = new JsonProjectRepository();

            try
            {
                repository.Save(_currentDocument, dialog.FileName);

                MessageBox.Show(
                    "Project saved successfully!",
                    "UPMXS Save",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Could not save the project.\n\n" +
                    ex.Message +
                    "\n\nThe previous project file has been preserved where possible.",
                    "Save Project Failed",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opening is not gated by EnsureWriteAccess, so projects can still be opened and viewed in
        /// read-only mode.
        /// </summary>
        private void OpenMenuItem_Click(object sender, RoutedEventArgs e)
        {

            var dialog = new OpenFileDialog
            {
                Filter = "UPMXS Project (*.upmx)|*.upmx"
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            var repository = new JsonProjectRepository();

            try
            {
                var document = repository.Load(dialog.FileName);

                OpenLoadedProject(document);

                MessageBox.Show("Project opened successfully!");
            }
            catch (Exception ex)
            {
                // The temporary file is tried first because it may hold work from an interrupted
                // save that is newer than the backup.
                if (TryRecoverFromTemporaryFile(
                dialog.FileName,
                repository))
                {
                    return;
                }

                if (TryRecoverFromBackup(
                        dialog.FileName,
                        repository))
                {
                    return;
                }

                ShowOpenError(ex);
            }
        }
        private bool TryRecoverFromBackup(
            string projectFilePath,
            JsonProjectRepository repository)
        {
            string backupFilePath = projectFilePath + ".bak";

            if (!File.Exists(backupFilePath))
            {
                return false;
            }

            try
            {
                // The backup is loaded only to check that it is valid; the result is discarded,
                // and the user is asked only when a working backup exists.
                repository.Load(backupFilePath);
            }
            catch
            {
                return false;
            }

            MessageBoxResult result = MessageBox.Show(
                "The selected UPMXS project could not be opened.\n\n" +
                "A valid backup file was found.\n\n" +
                "Would you like UPMXS to recover the project from the backup?",
                "UPMXS Backup Available",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
            {
                return false;
            }

            try
            {
                // The damaged file is copied aside before the backup overwrites it, so the
                // original bytes can still be inspected after recovery.
                string corruptFilePath =
                    CreateCorruptCopyPath(projectFilePath);

                if (File.Exists(projectFilePath))
                {
                    File.Copy(
                        projectFilePath,
                        corruptFilePath,
                        true);
                }

                // The main file is overwritten from the backup, then loaded again from its own
                // path, so the opened document matches what is now on disk. The backup itself is
                // kept.
                File.Copy(
                    backupFilePath,
                    projectFilePath,
                    true);

                var recoveredDocument =
                    repository.Load(projectFilePath);

                OpenLoadedProject(recoveredDocument);

                MessageBox.Show(
                    "Project recovered successfully from backup.\n\n" +
                    "The damaged project file was preserved separately.",
                    "UPMXS Recovery Complete",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "The backup was valid, but UPMXS could not complete the recovery.\n\n" +
                    ex.Message +
                    "\n\nThe backup file has not been deleted.",
                    "UPMXS Recovery Failed",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                // Returns true although recovery failed, so the caller shows neither the generic
                // open error nor a second message.
                return true;
            }
        }

        private bool TryRecoverFromTemporaryFile(
    string projectFilePath,
    JsonProjectRepository repository)
        {
            string temporaryFilePath =
                projectFilePath + ".tmp";

            if (!File.Exists(temporaryFilePath))
            {
                return false;
            }

            try
            {
                // A temporary file that does not load is treated as absent, and the caller moves
                // on to the backup.
                repository.Load(temporaryFilePath);
            }
            catch
            {
                return false;
            }

            MessageBoxResult result =
                MessageBox.Show(
                    "UPMXS found a valid temporary project file.\n\n" +
                    "This may contain work from an interrupted save.\n\n" +
                    "Would you like to recover it?",
                    "Interrupted Save Detected",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
            {
                return false;
            }

            try
            {
                // The damaged file is copied aside only when it exists; after an interrupted save
                // the temporary file may be the only one left.
                if (File.Exists(projectFilePath))
                {
                    string corruptFilePath =
                        CreateCorruptCopyPath(projectFilePath);

                    File.Copy(
                        projectFilePath,
                        corruptFilePath,
                        true);
                }

                File.Copy(
                    temporaryFilePath,
                    projectFilePath,
                    true);

                var recoveredDocument =
                    repository.Load(projectFilePath);

                OpenLoadedProject(recoveredDocument);

                // The temporary file is deleted only after the copy, reload and OpenLoadedProject
                // all succeed. Any earlier failure lands in the catch with the temporary file
                // still in place.
                File.Delete(temporaryFilePath);

                MessageBox.Show(
                    "Project recovered successfully from the interrupted save.\n\n" +
                    "The recovered project has been restored as the main UPMXS file.",
                    "UPMXS Recovery Complete",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "UPMXS found a valid temporary project, but could not complete recovery.\n\n" +
                    ex.Message +
                    "\n\nThe temporary file has been preserved.",
                    "Temporary Recovery Failed",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return true;
            }
        }

        /// <summary>
        /// Builds the path of the copy that keeps a damaged project file: the same folder and file
        /// name plus ".corrupt-" and the local time as yyyyMMdd-HHmmss. For "projects\demo.upmx"
        /// the result is "projects\demo.upmx.corrupt-" followed by the 15-character stamp. Two
        /// recoveries in the same second produce the same name, and the copy calls overwrite the
        /// earlier one.
        /// </summary>
        private static string CreateCorruptCopyPath(
            string projectFilePath)
        {
            string? directory = Path.GetDirectoryName(projectFilePath);

            // GetDirectoryName returns null for a root path; an empty directory makes Combine
            // return just the new file name.
            if (directory is null)
            {
                directory = string.Empty;
            }

            string fileName =
                Path.GetFileName(projectFilePath);

            string timestamp =
                DateTime.Now.ToString("yyyyMMdd-HHmmss");

            string corruptFileName =
                fileName + ".corrupt-" + timestamp;

            return Path.Combine(
                directory,
                corruptFileName);
        }

        /// <summary>
        /// Makes a loaded document the open project: it sets both document references, rebuilds the
        /// tree and shows the project editor. New, open and both recovery paths use the same steps.
        /// </summary>
        private void OpenLoadedProject(
            UpmxDocument document)
        {
            _currentDocument = document;

            _session.CurrentDocument = document;

            _explorerService.DisplayProject(
                ProjectTree,
                document);

            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(
                new ProjectEditorView());
        }

        /// <summary>
        /// Picks the dialog title and icon from the exception type: NotSupportedException is shown
        /// as a version warning, InvalidDataException as an invalid-file error, and any other
        /// exception gets a generic message with the exception text.
        /// </summary>
        private static void ShowOpenError(
            Exception ex)
        {
            if (ex is NotSupportedException)
            {
                MessageBox.Show(
                    ex.Message,
                    "Unsupported UPMXS Version",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            if (ex is InvalidDataException)
            {
                MessageBox.Show(
                    ex.Message,
                    "Invalid UPMXS File",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return;
            }

            MessageBox.Show(
                "Could not open the project.\n\n" +
                ex.Message,
                "Open Project Failed",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        /// <summary>
        /// Runs on every ProjectChanged and after a relationship is added. The tree is always
        /// redrawn from the current document; other views in the editor panel are left as they are.
        /// </summary>
        private void RefreshProjectTree()
        {
            if (_session.CurrentDocument == null)
            {
                return;
            }

            _explorerService.DisplayProject(
                ProjectTree,
                _session.CurrentDocument);

            // A graph that is on screen is replaced by a new one built from the current document,
            // so it shows the change. The new instance needs its NodeSelected handler subscribed
            // again.
            if (EditorPanel.Children.Count > 0 && EditorPanel.Children[0] is UPMX.Explorer.Views.Graph.KnowledgeGraphView)
            {
                var graphView = new UPMX.Explorer.Views.Graph.KnowledgeGraphView(_session.CurrentDocument);
                graphView.NodeSelected += KnowledgeGraph_NodeSelected;

                EditorPanel.Children.Clear();
                EditorPanel.Children.Add(graphView);
            }
        }

        /// <summary>
        /// Adds a relationship from the object selected in the tree to a target picked in the
        /// dialog. Each missing piece (no project, no selection, a node that is not a
        /// KnowledgeObject, cancel, no target) ends the handler silently.
        /// </summary>
        private void ExplorerAddRelationshipMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (!EnsureWriteAccess())
            {
                return;
            }

            if (_session.CurrentDocument == null)
            {
                return;
            }

            var item =
        ProjectTree.SelectedItem as TreeViewItem;

            if (item == null)
            {
                return;
            }

            // Only nodes whose Tag is a KnowledgeObject can be a relationship source; other nodes
            // are ignored.
            var source =
        item.Tag as PME.Core.Base.KnowledgeObject;

            if (source == null)
            {
                return;
            }

            var dialog = new RelationshipWindow(
        _session.CurrentDocument)
            {
                Owner = this
            };

            if (dialog.ShowDialog()
        != true)
            {
                return;
            }

            if (dialog.SelectedTarget == null)
            {
                return;
            }

            var service = new RelationshipService();

            service.AddRelationship(

        _session.CurrentDocument,

        source.Id,

        dialog.SelectedTarget.Id,

        dialog.SelectedRelationshipType,

        "");

            // Called directly here, while rename and delete go through NotifyProjectChanged and
            // reach the same refresh through the event.
            RefreshProjectTree();

            MessageBox.Show(
        "Relationship created successfully!");

        }


        /// <summary>
        /// Reopens the inspector for the selected node; it does the same work as the tree click
        /// handlers.
        /// </summary>
        private void ExplorerOpenMenuItem_Click(
            object sender,
            RoutedEventArgs e)
        {
            if (ProjectTree.SelectedItem is not TreeViewItem item)
            {
                return;
            }

            _inspectorService.ShowInspector(
        EditorPanel,
        _session,
        item.Tag);
        }

        private void ExplorerRenameMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (!EnsureWriteAccess())
            {
                return;
            }
            var item = ProjectTree.SelectedItem as TreeViewItem;

            if (item == null) return;

            // Only nodes whose Tag is a KnowledgeObject can be renamed.
            var knowledge = item.Tag as PME.Core.Base.KnowledgeObject;

            if (knowledge == null) return;

            var dialog = new RenameWindow(
        knowledge.Name)
            {
                Owner = this
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            _knowledgeService.Rename(
                knowledge,
                dialog.NewName);


            // Raises ProjectChanged so RefreshProjectTree redraws the tree with the new name.
            _session.NotifyProjectChanged();
        }


        private void ExplorerDeleteMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (!EnsureWriteAccess())
            {
                return;
            }
            var item = ProjectTree.SelectedItem as TreeViewItem;

            if (item == null) return;

            var knowledge = item.Tag as PME.Core.Base.KnowledgeObject;

            if (knowledge == null) return;

            // Deletion asks for confirmation; the prompt shows DisplayName while the rename dialog
            // is given Name.
            var result = MessageBox.Show(
        $"Delete '{knowledge.DisplayName}'?",
        "Delete",
        MessageBoxButton.YesNo,
        MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
                return;

            _knowledgeService.Delete(
                _session.CurrentDocument,
                knowledge);


            // The tree is redrawn through the ProjectChanged subscription made in the constructor.
            _session.NotifyProjectChanged();
        }
        private void KnowledgeGraphMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            // The graph is built from the current document at the moment it opens;
            // RefreshProjectTree replaces it when the project changes.
            var graphView = new KnowledgeGraphView(_session.CurrentDocument);
            graphView.NodeSelected += KnowledgeGraph_NodeSelected;

            EditorPanel.Children.Clear();
            EditorPanel.Children.Add(graphView);
        }
        /// <summary>
        /// Turns the Guid of a clicked graph node back into its object and shows that object's
        /// inspector; an id that does not resolve is ignored.
        /// </summary>
        private void KnowledgeGraph_NodeSelected(Guid id)
        {
            if (_session.CurrentDocument == null)
            {
                return;
            }

            var selected =
        new PME.Services.Knowledge.KnowledgeResolver().Resolve(_session.CurrentDocument, id);

            if (selected == null)
            {
                return;
            }

            _inspectorService.ShowInspector(
        EditorPanel,
        _session,
        selected);
        }

        /// <summary>
        /// Applies to the currently selected provider only. Providers that need no credential are
        /// refused with a message.
        /// </summary>
        private void AICredentialsMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_aiProviderManager == null)
            {
                MessageBox.Show(
                    "AI provider manager is not available.");

                return;
            }

            var provider =
                _aiProviderManager.GetSelectedProvider();

            if (provider == null)
            {
                MessageBox.Show(
                    "Please select an AI provider first.");

                return;
            }

            if (!provider.RequiresCredential)
            {
                MessageBox.Show(
                    $"{provider.Name} does not require a credential.");

                return;
            }

            var window = new AIProviderCredentialWindow(
        provider.Name)
            {
                Owner = this
            };

            if (window.ShowDialog() != true)
            {
                return;
            }

            // The credential goes both into the store, which TestAI_Click reads, and straight onto
            // the provider, so it works without a restart.
            _aiCredentialStore.SetCredential(
                provider.Name,
                window.Credential);

            provider.SetCredential(window.Credential);

            MessageBox.Show(
        $"{provider.Name} credential configured for this UPMXS session.",
        "AI Credential",
        MessageBoxButton.OK,
        MessageBoxImage.Information);
        }
        private void KnowledgeSuggestionsMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            var view = new Views.KnowledgeSuggestionsView(_session);

            view.OpenKnowledgeRequested += selectedObject =>
            {
                _inspectorService.ShowInspector(
            EditorPanel,
            _session,
            selectedObject);
            };

            EditorPanel.Children.Clear();
            EditorPanel.Children.Add(view);
        }

        /// <summary>
        /// Gate for every create or edit action: returns true when the license service is not in
        /// read-only mode; otherwise it explains read-only mode and returns false, and the caller
        /// stops.
        /// </summary>
        private bool EnsureWriteAccess()
        {
            if (!_licenseService.IsReadOnlyMode())
            {
                return true;
            }

            MessageBox.Show(
                "Your 11-day UPMXS Personal trial has ended.\n\n" +
                "Your projects and project memory remain available in read-only mode.\n\n" +
                "Activate UPMXS Personal to continue creating or editing project memory.",
                "UPMXS Read-Only Mode",
                MessageBoxButton.OK,
                MessageBoxImage.Information);

            return false;
        }

        /// <summary>
        /// Shows the start screen and connects its buttons to the same handlers as the menu items,
        /// so they keep the same write and project checks.
        /// </summary>
        private void ShowWelcomeView()
        {
            var welcomeView = new WelcomeView();

            welcomeView.NewProjectRequested += () =>
            {
                NewProjectMenuItem_Click(this, new RoutedEventArgs());
            };

            welcomeView.OpenProjectRequested += () =>
            {
                OpenMenuItem_Click(this, new RoutedEventArgs());
            };

            welcomeView.ImportAIKnowledgeRequested += () =>
            {
                // Checked here so the welcome screen can show its own hint; the import handler
                // then repeats the write and project checks.
                if (_session.CurrentDocument == null)
                {
                    MessageBox.Show(
                        "Open or create a project first, then import AI project knowledge.");

                    return;
                }

                ImportAIKnowledgeMenuItem_Click(
                    this,
                    new RoutedEventArgs());
            };

            welcomeView.GettingStartedRequested += () =>
            {
                EditorPanel.Children.Clear();

                EditorPanel.Children.Add(
                    new GettingStartedView());
            };

            EditorPanel.Children.Clear();
            EditorPanel.Children.Add(welcomeView);
        }

        private void GettingStartedMenuItem_Click(
    object sender,
    RoutedEventArgs e)
        {
            EditorPanel.Children.Clear();

            EditorPanel.Children.Add(
                new GettingStartedView());
        }


        private void AboutUPMXMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var window = new AboutWindow
            {
                Owner = this
            };

            window.ShowDialog();
        }

        private void LicenseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var window = new LicenseWindow
            {
                Owner = this
            };

            window.ShowDialog();
        }

        private void SupportMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OpenSupportPage("support");
        }

        private void FeedbackMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OpenSupportPage("feedback");
        }

        /// <summary>
        /// Opens the support page for the given type in the default browser. On .NET,
        /// UseShellExecute must be true for a URL to be handed to the shell. If it fails, a message
        /// appears instead of an exception.
        /// </summary>
        private void OpenSupportPage(string type)
        {
            try
            {
                string url =
        "https://support.example/support.html?type=" + type;

                System.Diagnostics.Process.Start(
        new System.Diagnostics.ProcessStartInfo
        {
            FileName = url,
            UseShellExecute = true
        });
            }
            catch (Exception ex)
            {
                MessageBox.Show(
            "Could not open the UPMXS support page.\n\n" +
            "Please visit support.example or email help@support.example.\n\n" +
            ex.Message,
            "UPMXS",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
            }
        }




    }
}
