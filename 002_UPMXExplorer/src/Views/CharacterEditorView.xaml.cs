/*
 * Lists the open document's characters and adds new ones through CharacterWindow, writing them
 * straight into the document's Characters list and telling the session the project changed.
 * Choosing a character replaces this view's whole content with a CharacterInspectorView for it.
 */
using PME.Models;
using System.Windows;
using System.Windows.Controls;

namespace UPMX.Explorer.Views
{
    public partial class CharacterEditorView : UserControl
    {
        private readonly Services.ProjectSession _session;
        /// <summary>
        /// With no open document this returns a new empty list, so the list shows empty; Add
        /// refuses before it would add to it.
        /// </summary>
        private List<Character> Characters => 
            _session.CurrentDocument?.Characters ?? 
            new List<Character>();

        public CharacterEditorView(Services.ProjectSession session)
        {
            InitializeComponent();
            _session = session;
            RefreshCharacterList();
        }

        private void RefreshCharacterList()
        {
            // The list is rebuilt from scratch on each refresh rather than updated in place.
            CharacterList.Items.Clear();

            foreach (Character character in Characters)
            {
                CharacterList.Items.Add(character);
            }
        }

        private void AddCharacterButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is open.");
                return;
            }

            var window = new Dialogs.CharacterWindow();
            // Setting Owner keeps the dialog tied to the window that hosts this view.
            window.Owner = Window.GetWindow(this);

            if (window.ShowDialog() != true)
            {
                return;
            }

            Character character = new Character
            {
                Name = window.CharacterName,
                Species = window.Species,
                Description = window.Description
            };

            // The document was checked above, so this adds to its own list rather than a throwaway
            // one; the change notice follows the mutation.
            Characters.Add(character);
            _session.NotifyProjectChanged();

            RefreshCharacterList();
        }

        private void CharacterList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CharacterList.SelectedItem is not Character selectedCharacter)
            {
                return;
            }

            if (_session.CurrentDocument == null)
            {
                return;
            }

            // Replacing Content means the list and Add button are no longer shown by this control
            // afterwards.
            Content = new
                Views.Inspectors.CharacterInspectorView(
                    _session.CurrentDocument,
                    selectedCharacter);
        }
    }
}
