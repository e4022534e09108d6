/*
 * Chooses the single view that the editor panel shows for the current explorer selection. Heading
 * strings from the explorer tree open the matching collection editor, and model objects open an
 * inspector for that object. Anything else falls back to the project editor. Most inspectors raise
 * OpenRelatedRequested, which re-enters ShowInspector with the related object, so following a link
 * replaces the panel content in place.
 */
using System.Windows.Controls;
using Character = PME.Models.Character;
using UPMX.Explorer.Views;
using UPMX.Explorer.Views.Inspectors;
using Models = PME.Models;

namespace UPMX.Explorer.Services
{
    public class InspectorService
    {
        /// <summary>
        /// Clears the panel first and returns right after adding a view, so the panel holds exactly
        /// one child after every call. The checks run in order, and the first one that matches
        /// wins.
        /// </summary>
        public void ShowInspector(Panel editorPanel, ProjectSession session, object? selectedObject)
        {
            editorPanel.Children.Clear();

            // These strings are the Tag values that ProjectExplorerService puts on its collection
            // and Images headings. A string that matches no case, such as LinkedDocuments or a
            // knowledge category, fails every type check below and ends at the project editor.
            if (selectedObject is string rootSelection)
            {
                switch (rootSelection)
                {
                    case "Characters":
                        editorPanel.Children.Add(new CharacterEditorView(session));
                        return;

                    case "Stories":
                        editorPanel.Children.Add(new StoryEditorView(session));
                        return;

                    case "Pages":
                        editorPanel.Children.Add(new PageEditorView(session));
                        return;

                    case "Tasks":
                        editorPanel.Children.Add(new ProjectTaskEditorView(session));
                        return;

                    case "Assets":
                        editorPanel.Children.Add(new AssetEditorView(session));
                        return;

                    case "Images":
                        editorPanel.Children.Add(new ImageImportView(session));
                        return;
                    case "Decisions":
                        editorPanel.Children.Add(new DecisionEditorView(session));
                        return;
                }
            }

            if (selectedObject is Character character)
            {
                // CurrentDocument is dereferenced with the null-forgiving operator, so this branch
                // relies on a document being open whenever a model object is selected.
                CharacterInspectorView view = new(session.CurrentDocument!, character);

                // The handler captures the same panel and session, so a related object is
                // dispatched through the same rules. The Clear at the top removes the current
                // inspector before the new view is added.
                view.OpenRelatedRequested += relatedObject => {
                    ShowInspector(editorPanel, session, relatedObject);
                };

                editorPanel.Children.Add(view);
                return;
            }

            if (selectedObject is Models.Story story)
            {
                StoryInspectorView view = new(session.CurrentDocument!, story);

                view.OpenRelatedRequested += relatedObject => {
                    ShowInspector(editorPanel, session, relatedObject);
                };

                editorPanel.Children.Add(view);
                return;
            }

            if (selectedObject is Models.StoryPage storyPage)
            {
                StoryPageInspectorView view = new(session.CurrentDocument!, storyPage);

                view.OpenRelatedRequested += relatedObject => {
                    ShowInspector(editorPanel, session, relatedObject);
                };

                editorPanel.Children.Add(view);
                return;
            }

            if (selectedObject is Models.Asset asset)
            {
                // Unlike the other model inspectors, the asset inspector receives the whole
                // session rather than only the current document.
                AssetInspectorView view = new(session, asset);

                view.OpenRelatedRequested += relatedObject => {
                    ShowInspector(editorPanel, session, relatedObject);
                };

                editorPanel.Children.Add(view);
                return;
            }

            if (selectedObject is Models.ProjectTask task)
            {
                ProjectTaskInspectorView view = new(session.CurrentDocument!, task);

                view.OpenRelatedRequested += relatedObject => {
                    ShowInspector(editorPanel, session, relatedObject);
                };

                editorPanel.Children.Add(view);
                return;
            }

            if (selectedObject is Models.Decision decision)
            {
                DecisionInspectorView view = new(session.CurrentDocument!, decision);

                view.OpenRelatedRequested += relatedObject => {
                    ShowInspector(editorPanel, session, relatedObject);
                };

                editorPanel.Children.Add(view);
                return;
            }

            // Knowledge items get a view without the session and without a related-object handler,
            // so navigation from them does not re-enter this method.
            if (selectedObject is Models.GenericKnowledgeItem genericKnowledgeItem)
            {
                editorPanel.Children.Add(new GenericKnowledgeInspectorView(genericKnowledgeItem));
                return;
            }

            // LinkedDocument and PortableDocument are checked separately, each getting its own
            // inspector that receives the session.
            if (selectedObject is PME.Documents.LinkedDocument linkedDocument)
            {
                editorPanel.Children.Add(
                    new LinkedDocumentInspectorView(session, linkedDocument));
                return;
            }

            if (selectedObject is PME.Documents.PortableDocument portableDocument)
            {
                editorPanel.Children.Add(
                    new PortableDocumentInspectorView(session, portableDocument));
                return;
            }

            // Reached for a null selection, an unmatched string or any other type. This fallback
            // view is built without the session.
            editorPanel.Children.Add(new ProjectEditorView());
        }

    }
}
