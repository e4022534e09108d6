/*
 * Rebuilds a WPF tree from an UpmxDocument in a fixed order: an optional logo preview, Characters,
 * Stories, Pages, non-image Assets, Images, Tasks, Decisions, linked and portable documents, then
 * knowledge categories. Leaves carry their model object in Tag, and most headings carry a string
 * Tag; InspectorService dispatches on both. Each call clears and rebuilds the whole tree, and no
 * state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PME.Models;
using PME.Storage.FileModels;

namespace UPMX.Explorer.Services
{
    /// <summary>
    /// Builds the explorer tree from a document. The six editable collections always get a heading,
    /// so an empty one can still open its editor; the other sections are added only when they
    /// have items.
    /// </summary>
    public class ProjectExplorerService
    {
        /// <summary>
        /// Because the tree is cleared first, repeated calls replace the content rather than append
        /// to it. Everything goes under one root named after the project, which is added to the
        /// tree last.
        /// </summary>
        public void DisplayProject(TreeView treeView, UpmxDocument document)
        {
            treeView.Items.Clear();

            var rootNode = new TreeViewItem
            {
                Header = document.Project.Name
            };

            // Picks the first image asset whose role is Logo and whose approval status is
            // Approved, both compared case-insensitively. For example, role "logo" with status
            // "APPROVED" qualifies, while an unapproved logo earlier in the list is skipped.
            Asset? logoAsset = document.Assets
                .FirstOrDefault(asset =>
                    asset.IsImage &&
                    string.Equals(
                        asset.Role,
                        "Logo",
                        StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(
                        asset.ApprovalStatus,
                        "Approved",
                        StringComparison.OrdinalIgnoreCase));

            if (logoAsset is not null)
            {
                // If the preview cannot be built, it returns null and the logo node is left out.
                // The asset still appears under Images.
                var logoImage = CreateLogoPreview(logoAsset);

                if (logoImage is not null)
                {
                    // The logo node's Tag is the asset itself, so selecting the logo opens that
                    // asset's inspector.
                    var logoNode = new TreeViewItem
                    {
                        Header = logoImage,
                        Tag = logoAsset,
                        IsExpanded = true
                    };

                    rootNode.Items.Add(logoNode);
                }
            }

            AddCollection(
                rootNode,
                "Characters",
                "Characters",
                document.Characters);

            AddCollection(
                rootNode,
                "Stories",
                "Stories",
                document.Stories);

            AddCollection(
                rootNode,
                "Pages",
                "Pages",
                document.Pages);

            // The Assets heading lists only non-image assets. Image assets go under the separate
            // Images heading built below.
            var nonImageAssets = document.Assets
                .Where(asset => !asset.IsImage)
                .ToList();

            AddCollection(
                rootNode,
                "Assets",
                "Assets",
                nonImageAssets);

            var imageAssets = document.Assets
                .Where(asset => asset.IsImage)
                .ToList();

            // Unlike the six collection headings, Images is added only when at least one image
            // exists. Its string Tag matches the Images case in InspectorService.
            if (imageAssets.Count > 0)
            {
                var imagesNode = new TreeViewItem
                {
                    Header = "Images",
                    Tag = "Images",
                    IsExpanded = true
                };

                // IsPortable splits the images into two disjoint groups. AddImageGroup drops an
                // empty group, so a project with only portable images shows just the Portable
                // group.
                AddImageGroup(
                    imagesNode,
                    "Linked",
                    imageAssets.Where(asset => !asset.IsPortable));

                AddImageGroup(
                    imagesNode,
                    "Portable",
                    imageAssets.Where(asset => asset.IsPortable));

                rootNode.Items.Add(imagesNode);
            }

            AddCollection(
                rootNode,
                "Tasks",
                "Tasks",
                document.Tasks);

            AddCollection(
                rootNode,
                "Decisions",
                "Decisions",
                document.Decisions);

            if (document.LinkedDocuments.Count > 0)
            {
                var linkedDocsNode = new TreeViewItem
                {
                    Header = "Linked Documents",
                    Tag = "LinkedDocuments",
                    IsExpanded = true
                };

                foreach (var linked in document.LinkedDocuments)
                {
                    // A linked file whose FileExists is false gets a warning glyph instead of a
                    // link glyph, so missing files stand out in the tree.
                    linkedDocsNode.Items.Add(new TreeViewItem
                    {
                        Header = linked.FileExists
                            ? $"🔗 {linked.FileName}"
                            : $"⚠ {linked.FileName}",
                        Tag = linked
                    });
                }

                rootNode.Items.Add(linkedDocsNode);
            }

            if (document.PortableDocuments.Count > 0)
            {
                var portableDocsNode = new TreeViewItem
                {
                    Header = "Portable Documents",
                    Tag = "PortableDocuments",
                    IsExpanded = true
                };

                foreach (var portable in document.PortableDocuments)
                {
                    // Portable documents all get the same glyph; no existence check is made for
                    // them.
                    portableDocsNode.Items.Add(new TreeViewItem
                    {
                        Header = $"📦 {portable.FileName}",
                        Tag = portable
                    });
                }

                rootNode.Items.Add(portableDocsNode);
            }

            // Items are grouped by their trimmed Type, with blank types collected under Knowledge,
            // and groups are sorted by key. Grouping is case-sensitive: types " Lore", "Lore" and
            // "" give the groups Knowledge and Lore, while "lore" would form a separate group.
            foreach (IGrouping<string, GenericKnowledgeItem> group in
                document.KnowledgeItems
                    .GroupBy(item =>
                        string.IsNullOrWhiteSpace(item.Type)
                            ? "Knowledge"
                            : item.Type.Trim())
                    .OrderBy(group => group.Key))
            {
                // The category Tag is the type string itself, so a category heading reaches
                // InspectorService as a string selection.
                var categoryNode = new TreeViewItem
                {
                    Header = group.Key,
                    Tag = group.Key,
                    IsExpanded = true
                };

                foreach (var item in group)
                {
                    categoryNode.Items.Add(new TreeViewItem
                    {
                        Header = item,
                        Tag = item
                    });
                }

                rootNode.Items.Add(categoryNode);
            }

            rootNode.IsExpanded = true;
            treeView.Items.Add(rootNode);
        }

        /// <summary>
        /// Always adds the heading, even for an empty sequence, so the matching editor stays
        /// reachable. Each item's Header and Tag are the object itself, so the displayed text comes
        /// from how WPF renders that object.
        /// </summary>
        private static void AddCollection<T>(
            TreeViewItem root,
            string header,
            string tag,
            IEnumerable<T> items)
        {
            var collectionNode = new TreeViewItem
            {
                Header = header,
                Tag = tag,
                IsExpanded = true
            };

            foreach (var item in items)
            {
                collectionNode.Items.Add(new TreeViewItem
                {
                    Header = item,
                    Tag = item
                });
            }

            root.Items.Add(collectionNode);
        }

        private static void AddImageGroup(
            TreeViewItem imagesNode,
            string storageMode,
            IEnumerable<Asset> assets)
        {
            // Materialising the sequence once lets the emptiness check and the loop share one pass
            // over the deferred filter.
            var items = assets.ToList();

            if (items.Count == 0)
            {
                return;
            }

            // This group heading gets no Tag, unlike the other headings.
            var groupNode = new TreeViewItem
            {
                Header = storageMode,
                IsExpanded = true
            };

            foreach (var asset in items)
            {
                groupNode.Items.Add(new TreeViewItem
                {
                    Header = asset.FileExists
                        ? $"🖼 {asset.Name}"
                        : $"⚠ {asset.Name}",
                    Tag = asset
                });
            }

            imagesNode.Items.Add(groupNode);
        }

        /// <summary>
        /// Loads a preview from the embedded bytes for portable assets, or from the file path
        /// otherwise. Returns null when neither source is usable or when loading throws.
        /// </summary>
        private static Image? CreateLogoPreview(Asset asset)
        {
            try
            {
                var bitmap = new BitmapImage();

                bitmap.BeginInit();

                // OnLoad decodes the whole image during EndInit. That is why the memory stream can
                // be disposed when its using block ends, and why the file is not held open
                // afterwards.
                bitmap.CacheOption =
                    BitmapCacheOption.OnLoad;

                // A portable asset with missing or empty content falls through to the path branch,
                // so it still gets a preview if its FilePath exists.
                if (asset.IsPortable &&
                    asset.FileContent is not null &&
                    asset.FileContent.Length > 0)
                {
                    using var stream =
                        new MemoryStream(asset.FileContent);

                    bitmap.StreamSource = stream;

                    bitmap.EndInit();
                }
                else if (!string.IsNullOrWhiteSpace(asset.FilePath) &&
                         File.Exists(asset.FilePath))
                {
                    // UriKind.Absolute makes a relative FilePath throw here even when File.Exists
                    // found it, and the catch then returns null.
                    bitmap.UriSource =
                        new Uri(
                            asset.FilePath,
                            UriKind.Absolute);

                    bitmap.EndInit();
                }
                else
                {
                    return null;
                }

                // Freezing makes the loaded bitmap read-only and usable from any thread.
                bitmap.Freeze();

                // The preview fits inside 120 by 80 with Uniform stretch, which keeps the aspect
                // ratio. For example, a 400 by 200 logo is drawn at 120 by 60.
                return new Image
                {
                    Source = bitmap,
                    Width = 120,
                    Height = 80,
                    Stretch =
                        System.Windows.Media.Stretch.Uniform,
                    HorizontalAlignment =
                        System.Windows.HorizontalAlignment.Left,
                    Margin =
                        new System.Windows.Thickness(
                            4,
                            8,
                            4,
                            10)
                };
            }
            catch
            {
                // Any load or decode error is swallowed here, so a broken logo only drops the
                // preview and does not stop the tree from being built.
                return null;
            }
        }
    }
}
