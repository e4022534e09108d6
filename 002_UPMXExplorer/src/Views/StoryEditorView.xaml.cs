/*
 * Lists the open document's story names and adds stories and pages through dialogs, writing each
 * new object straight into the document and telling the session the project changed. The story
 * list is refreshed after adding a story; pages are not listed here, and only a confirmation
 * message is shown.
 */
using PME.Models;
using System.Windows;
using System.Windows.Controls;

namespace UPMX.Explorer.Views
{
    public partial class StoryEditorView : UserControl
    {
        private readonly Services.ProjectSession _session;
        /// <summary>
        /// With no open document this returns a new empty list; Add Story refuses before it would
        /// add to it.
        /// </summary>
        private List<Story> Stories => 
            _session.CurrentDocument?.Stories ?? new List<Story>();

        public StoryEditorView(Services.ProjectSession session)
        {
            InitializeComponent();
            _session = session;
            RefreshStoryList();
        }

        private void RefreshStoryList()
        {
            StoryList.Items.Clear();

            foreach (Story story in Stories)
            {
                // Only names are added, so items are strings and cannot lead back to their Story
                // objects.
                StoryList.Items.Add(story.Name);
            }
        }

        private void AddStoryButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            Dialogs.StoryWindow window = new Dialogs.StoryWindow();
            window.Owner = Window.GetWindow(this);

            if (window.ShowDialog() != true)
            {
                return;
            }

            Story story = new Story
            {
                Name = window.StoryName,
                Genre = window.Genre,
                Synopsis = window.Synopsis
            };

            // Adds to the document's own list, since the document was checked non-null above.
            Stories.Add(story);
            _session.NotifyProjectChanged();

            RefreshStoryList();
        }

        private void AddPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            var window = new Dialogs.StoryPageWindow
            {
                Owner = Window.GetWindow(this)
            };

            if (window.ShowDialog() != true)
            {
                return;
            }

            // Pages go into the document-wide Pages list and are not linked to any story here; no
            // check is made against existing page numbers, so two pages may share a number.
            StoryPage page = new StoryPage
            {
                PageNumber = window.PageNumber,
                Content = window.PageContent,
                Notes = window.Notes
            };

            // The null-forgiving operator rests on the check at the top of this handler.
            _session.CurrentDocument!.Pages.Add(page);
            _session.NotifyProjectChanged();

            MessageBox.Show($"Page {page.PageNumber} created successfully!");
        }
    }
}
