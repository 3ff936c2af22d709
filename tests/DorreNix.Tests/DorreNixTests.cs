/*
 * Tests the project editor's data classes without its window, each test in a temporary folder of
 * its own, which the constructor of xunit's per-test instance creates and Dispose deletes.
 * EciProjMgmt holds a project and its list of files (eciList), with each file's XML data in
 * eciData. TreeItem builds the editor's tree from them, and CheckConsistencyOfElem reads both the
 * tree and the project. Edits change the data side through EciProjMgmt and the tree through
 * TreeItem in separate calls, and the tests check both sides, and the files on disk after a save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DorreNix;
using EgBoot;
using RTedgeXmlObj;
using Xunit;
using XmlRoot = RTedgeXmlObj.RTedge;

namespace Tests
{
    /// <summary>
    /// The jobs of the project editor below its window: every test writes its files into a folder of
    /// its own and uses the classes the dialogs call.
    /// </summary>
    public class DorreNixTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance, in its 32-digit form without hyphens, keeps each test's
        /// files apart from the others' and from earlier runs.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dorrenix-" + Guid.NewGuid().ToString("N"));

        public DorreNixTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>What the new-project dialog writes: the project file and EgBoot.xml beside it.</summary>
        private string CreateProject(string name)
        {
            string folder = Path.Combine(dir, name);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".eciproj");
            EciProjMgmt.CreateNewProject(path);
            // EgBoot.xml holds one service named EgBoot; reading the new project gives it as the
            // only file, as the first test asserts.
            WriteFile(Path.Combine(folder, "EgBoot.xml"), new XmlRoot { Services = { new Service { Name = "EgBoot" } } });
            return path;
        }

        private static void WriteFile(string path, XmlRoot data)
        {
            MnXmlUtility.SaveToFile(path, data, typeof(XmlRoot));
        }

        private static ObservableCollection<TreeItem> Tree(EciProjMgmt proj)
        {
            // ExportThenImportPack expects two top-level items for a project of two files.
            return TreeItem.EciProjMgmt2TreeItem(proj);
        }

        [Fact]
        public void CreateReadAndSaveProject()
        {
            string proj = CreateProject("Line1");
            List<string> failures;
            EciProjMgmt p = EciProjMgmt.ReadProjectFile(proj, out failures);
            Assert.Empty(failures);
            Assert.Equal("EgBoot", p.eciList.Single().eciData.Services.Single().Name);

            // A file from elsewhere joins the project under the project folder and is written there
            // by SaveAll, with the tag added through the tree's file node.
            string pump = Path.Combine(dir, "Pump.xml");
            WriteFile(pump, new XmlRoot { Services = { new Service { Name = "Pump" } } });
            // The file from outside joins as the second entry of eciList; SaveAll later writes it
            // into the project folder.
            p.AddEciFile(pump);
            TreeItem root = TreeItem.EciFileMgmt2TreeItem(p.eciList[1]);
            Tag tag = new Tag { Name = "T1", Type = "6" };
            // The data side and the tree are updated by separate calls: AddTag for the file's
            // data, AddTag2Tags for the tree, which then holds the tag once.
            p.AddTag(root, tag);
            root.AddTag2Tags(tag);
            Assert.Equal("T1", root.SearchTags().Children.Single().Name);
            // Marking the file changed makes GetChangedFilename report true until SaveAll writes
            // the files and clears it.
            p.SetIsChanged2EciFile(true, p.eciList[1].eciFileName);
            List<string> changed;
            Assert.True(p.GetChangedFilename(out changed));
            Assert.True(p.SaveAll());
            Assert.False(p.GetChangedFilename(out changed));

            EciProjMgmt again = EciProjMgmt.ReadProjectFile(proj, out failures);
            Assert.Empty(failures);
            Assert.Equal(new[] { "EgBoot.xml", "Pump.xml" }, again.eciList.Select(f => Path.GetFileName(f.eciFileName)));
            // On reading back, the added file's path is in the project folder, not in the
            // temporary folder it came from.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(proj), "Pump.xml"), again.eciList[1].eciFileName);
            Assert.Equal("T1", again.eciList[1].eciData.Tags.Single().Name);

            // A file changed on disk is read again into its place (the folder watch).
            WriteFile(again.eciList[1].eciFileName, new XmlRoot { Services = { new Service { Name = "Pump2" } } });
            // UpdateEciFile gives 1 when the path belongs to a file of the project and rereads it,
            // and -1 for the outside path, which the reread project no longer lists.
            Assert.Equal(1, again.UpdateEciFile(again.eciList[1].eciFileName));
            Assert.Equal("Pump2", again.eciList[1].eciData.Services.Single().Name);
            Assert.Equal(-1, again.UpdateEciFile(pump));

            // A single file opens without a project and saves on its own.
            EciProjMgmt single = EciProjMgmt.ReadEciFile(pump);
            // A file opened on its own leaves eciProjName null, whereas a new EciProjMgmt has an
            // empty string.
            Assert.Null(single.eciProjName);
            single.eciList[0].eciData.Services[0].Path = "pump.exe";
            Assert.True(single.SaveFile(pump));
            Assert.Equal("pump.exe", EciFileMgmt.ReadEciFile(pump).eciData.Services[0].Path);
        }

        [Fact]
        public void AddedAndRemovedFilesAreKeptOnSave()
        {
            string proj = CreateProject("Line1");
            string folder = Path.GetDirectoryName(proj);
            List<string> failures, changed;
            EciProjMgmt p = EciProjMgmt.ReadProjectFile(proj, out failures);

            // A new file in the project folder and one from another folder, as the Add menus add them:
            // the exit prompt asks, and Save All writes both into the project.
            WriteFile(Path.Combine(folder, "New.xml"), new XmlRoot { Services = { new Service { Name = "New" } } });
            // A file already in the project folder is added as it stands.
            p.AddEciFile(Path.Combine(folder, "New.xml"));
            string pump = Path.Combine(dir, "Pump.xml");
            WriteFile(pump, new XmlRoot { Services = { new Service { Name = "Pump" } } });
            p.AddEciFile(pump);
            // No file was marked changed by hand here; the two additions alone make
            // GetChangedFilename report true.
            Assert.True(p.GetChangedFilename(out changed));
            Assert.True(p.SaveAll());
            // SaveAll copied the outside file into the project folder under its own name.
            Assert.Equal("Pump", EciFileMgmt.ReadEciFile(Path.Combine(folder, "Pump.xml")).eciData.Services[0].Name);

            // Removing a file: the prompt asks again, and the saved project no longer lists it.
            p = EciProjMgmt.ReadProjectFile(proj, out failures);
            Assert.Equal(new[] { "EgBoot.xml", "New.xml", "Pump.xml" }, p.eciList.Select(f => Path.GetFileName(f.eciFileName)));
            Assert.False(p.GetChangedFilename(out changed));
            // RemoveEciFile gives 1 for a listed file, and the removal counts as a change until
            // the next SaveAll.
            Assert.Equal(1, p.RemoveEciFile(Path.Combine(folder, "New.xml")));
            Assert.True(p.GetChangedFilename(out changed));
            Assert.True(p.SaveAll());
            Assert.False(p.GetChangedFilename(out changed));
            p = EciProjMgmt.ReadProjectFile(proj, out failures);
            Assert.Equal(new[] { "EgBoot.xml", "Pump.xml" }, p.eciList.Select(f => Path.GetFileName(f.eciFileName)));
        }

        [Fact]
        public void ReadAndSaveReportFailures()
        {
            string proj = CreateProject("Line1");
            string folder = Path.GetDirectoryName(proj);
            // An unclosed root element, which the XML reader cannot parse.
            File.WriteAllText(Path.Combine(folder, "Broken.xml"), "<RTedge>");
            // A readable file, but outside the project folder.
            WriteFile(Path.Combine(dir, "Out.xml"), new XmlRoot());
            // Three more entries are written into the project file's text: the broken file, a
            // readable file reached through ../ outside the folder, and one that does not exist.
            File.WriteAllText(proj, File.ReadAllText(proj).Replace("</EciFiles>",
                "<EciFile Name=\"Broken.xml\" /><EciFile Name=\"../Out.xml\" /><EciFile Name=\"Missing.xml\" /></EciFiles>"));

            List<string> failures;
            EciProjMgmt p = EciProjMgmt.ReadProjectFile(proj, out failures);
            Assert.Equal("EgBoot.xml", Path.GetFileName(p.eciList.Single().eciFileName));
            // Each unread file is reported, in the order the project lists them, and left out of
            // eciList.
            Assert.Equal(new[] { "Broken.xml", "Out.xml", "Missing.xml" }, failures.Select(f => Path.GetFileName(f)));

            // A file that cannot be written makes SaveFile and SaveAll report false, even when a
            // later file is written.
            string egboot = p.eciList[0].eciFileName;
            // A directory cannot be written to as a file; the real EgBoot.xml is appended again as
            // a later, writable entry.
            p.eciList[0].eciFileName = dir;
            p.eciList.Add(EciFileMgmt.ReadEciFile(egboot));
            Assert.False(p.SaveFile(dir));
            // SaveAll reports false for the one failure although the later entry is written.
            Assert.False(p.SaveAll());
            Assert.True(p.SaveFile(egboot));
        }

        [Fact]
        public void ExportThenImportPack()
        {
            string proj = CreateProject("Line1");
            WriteFile(Path.Combine(Path.GetDirectoryName(proj), "Pump.xml"), new XmlRoot { Services = { new Service { Name = "Pump" } } });
            List<string> failures;
            EciProjMgmt p = EciProjMgmt.ReadProjectFile(proj, out failures);
            p.AddEciFile(Path.Combine(Path.GetDirectoryName(proj), "Pump.xml"));
            // Writes the project file with its two entries before the export.
            Assert.True(p.SaveEciProject());

            string pack = Path.Combine(dir, "line1.ecipack");
            Assert.True(p.Export(pack));
            using (ZipArchive archive = ZipFile.OpenRead(pack))
            {
                // The pack is a zip archive with flat entries: the project file first, then its
                // files in list order.
                Assert.Equal(new[] { "Line1.eciproj", "EgBoot.xml", "Pump.xml" }, archive.Entries.Select(entry => entry.FullName));
            }

            string target = Path.Combine(dir, "imported");
            Directory.CreateDirectory(target);
            EciProjMgmt imported = new EciProjMgmt();
            // Import unpacks into the target folder and opens the project from there, so its name
            // and its file paths point into the target.
            Assert.True(imported.Import(pack, target));
            Assert.Equal(Path.Combine(target, "Line1.eciproj"), imported.eciProjName);
            Assert.Equal(new[] { "EgBoot", "Pump" }, imported.eciList.Select(f => f.eciData.Services[0].Name));
            Assert.Equal(Path.Combine(target, "Pump.xml"), imported.eciList[1].eciFileName);
            Assert.Equal(2, Tree(imported).Count);

            // The files are already there: nothing is overwritten and the project stays as it was.
            Assert.False(imported.Import(pack, target));
            Assert.Equal(Path.Combine(target, "Line1.eciproj"), imported.eciProjName);

            // A broken pack (two entries of one name) with no project open: Import fails and the
            // editor's project is left as it was.
            string broken = Path.Combine(dir, "broken.ecipack");
            using (ZipArchive archive = ZipFile.Open(broken, ZipArchiveMode.Create))
            {
                archive.CreateEntry("a/Pump.xml");
                archive.CreateEntry("b/Pump.xml");
            }
            EciProjMgmt none = new EciProjMgmt();
            // A new EciProjMgmt starts with an empty project name and no files, and a failed
            // import leaves both that way.
            Assert.False(none.Import(broken, Directory.CreateDirectory(Path.Combine(dir, "empty")).FullName));
            Assert.Equal("", none.eciProjName);
            Assert.Empty(none.eciList);

            // A pack with no project file in it: Import fails the same way.
            string noProject = Path.Combine(dir, "noproject.ecipack");
            using (ZipArchive archive = ZipFile.Open(noProject, ZipArchiveMode.Create))
            {
                // A pack holding only a data file, with no .eciproj entry.
                archive.CreateEntry("Pump.xml");
            }
            Assert.False(none.Import(noProject, Directory.CreateDirectory(Path.Combine(dir, "empty2")).FullName));
            Assert.Equal("", none.eciProjName);
        }

        [Fact]
        public void ConsistencyCheckFindsBrokenReferences()
        {
            string proj = CreateProject("Line1");
            List<string> failures;

            // A new project passes, although its EgBoot service has no Path, Node or ECIPath.
            EciProjMgmt fresh = EciProjMgmt.ReadProjectFile(proj, out failures);
            ElemCheckMsg none = CheckConsistencyOfElem.CheckProjConsistency(Tree(fresh), fresh).Single();
            Assert.Equal("Info", none.Kind);

            string pump = Path.Combine(Path.GetDirectoryName(proj), "Pump.xml");
            // Problems planted in this file: the value 300 of tag T1, type 3, lies outside the
            // range the message gives as 0～255; the dependency on the unknown service Nobody
            // yields two messages; and a TagRef names the absent tag Missing. The dataset DS, the
            // collector C1 and its reference all resolve and add no message.
            WriteFile(pump, new XmlRoot
            {
                Tags = { new Tag { Name = "T1", Type = "3", Value = "300" } },
                Datasets = { new Dataset { Name = "DS", TagRefs = { new TagRef { Name = "T1" } } } },
                Services =
                {
                    new Service
                    {
                        Name = "Pump",
                        Dependent = "Nobody",
                        TagRefs = { new TagRef { Name = "T1" }, new TagRef { Name = "Missing" } },
                        Collectors = { new Collector { Name = "C1", DatasetName = "DS" } },
                        CollectorRefs = { new CollectorRef("C1") }
                    }
                }
            });
            EciProjMgmt p = EciProjMgmt.ReadProjectFile(proj, out failures);
            p.AddEciFile(pump);
            List<ElemCheckMsg> msgs = CheckConsistencyOfElem.CheckProjConsistency(Tree(p), p).ToList();

            // When errors are found, no Info message is among them.
            Assert.All(msgs, msg => Assert.Equal("Error", msg.Kind));
            // Messages come in this order: the tag's range, then the service's dependency
            // (missing, then unsatisfied), then the service's TagRef.
            Assert.Equal(new[] { Define.ErrorCode.NUM_OUT_OF_RANGE, Define.ErrorCode.NOT_EXIST_DEP_IN_SRVS,
                                 Define.ErrorCode.NOT_SATISFIED_SRVDEP, Define.ErrorCode.NOT_EXIST_TAGREF_IN_TAGS },
                         msgs.Select(msg => msg.ErrCode));
            Assert.Contains("0～255", msgs[0].Message);
            Assert.Contains("Nobody", msgs[1].Message);
            // The message leads to the reference in the tree.
            ElemCheckMsg missing = msgs[3];
            Assert.Equal("Missing", missing.TreeItem.Name);
            Assert.Equal((int)ItemType.TagRef, missing.TreeItem.ItemType);
            Assert.Equal("Pump.xml", missing.Filename);

            // With one file open, the other files are not there to resolve against: Info, not Error.
            EciProjMgmt single = EciProjMgmt.ReadEciFile(pump);
            ElemCheckMsg info = CheckConsistencyOfElem.CheckProjConsistency(Tree(single), single)
                                    .Single(msg => msg.ErrCode == Define.ErrorCode.NOT_EXIST_TAGREF_IN_TAGS);
            Assert.Equal("Info", info.Kind);
        }

        [Fact]
        public void ConsistencyCheckLooksUpEachDependent()
        {
            string proj = CreateProject("Line1");
            // Dependent lists service names separated by semicolons, and each name is looked up
            // among the file's services.
            Service svc = new Service { Name = "Svc", Dependent = "SvcA;SvcB" };
            WriteFile(Path.Combine(Path.GetDirectoryName(proj), "EgBoot.xml"), new XmlRoot
            {
                Services = { new Service { Name = "EgBoot" }, new Service { Name = "SvcA" }, new Service { Name = "SvcB" }, svc }
            });
            List<string> failures;
            EciProjMgmt p = EciProjMgmt.ReadProjectFile(proj, out failures);
            // With both dependencies present, the check gives only its single Info message.
            Assert.Equal("Info", CheckConsistencyOfElem.CheckProjConsistency(Tree(p), p).Single().Kind);

            // The check reads the data in memory, so changing the fourth service without saving is
            // enough; one unknown name out of two fails the whole list.
            p.eciList[0].eciData.Services[3].Dependent = "SvcA;Nope";
            List<ElemCheckMsg> msgs = CheckConsistencyOfElem.CheckProjConsistency(Tree(p), p).ToList();
            Assert.Equal(new[] { Define.ErrorCode.NOT_EXIST_DEP_IN_SRVS, Define.ErrorCode.NOT_SATISFIED_SRVDEP }, msgs.Select(msg => msg.ErrCode));
            // The message quotes the whole Dependent text, not just the unknown name.
            Assert.Contains("SvcA;Nope", msgs[0].Message);
        }

        [Fact]
        public void AddElements()
        {
            string file = Path.Combine(dir, "Pump.xml");
            // One service, Pump, with one dataset, SD0, inside it.
            WriteFile(file, new XmlRoot { Services = { new Service { Name = "Pump", Datasets = { new Dataset { Name = "SD0" } } } } });
            EciProjMgmt p = EciProjMgmt.ReadEciFile(file);
            TreeItem root = TreeItem.EciFileMgmt2TreeItem(p.eciList[0]);
            TreeItem service = root.SearchItemType(ItemType.Service);

            Service added = new Service { Name = "Valve" };
            p.AddService(file, added);
            // Each addition is made twice, on the data by EciProjMgmt and on the tree by TreeItem,
            // as in the first test.
            root.AddService2Services(added);
            Collector collector = new Collector { Name = "C1" };
            p.AddCollector(service, collector);
            service.AddCollector(0, collector);
            MailBox mailBox = new MailBox { Name = "MB1" };
            p.AddMailbox(service, mailBox);
            // The tree's mailbox goes through the root node with the argument 0, and the node is
            // then found under the first service's mailboxes.
            root.AddMailbox(0, mailBox);
            // A dataset added while a dataset of the service is selected.
            TreeItem sd0 = service.SearchItemType(ItemType.Dataset);
            Dataset dataset = new Dataset { Name = "SD1" };
            p.AddDatasetElem(sd0, dataset);
            sd0.AddDataset(dataset);

            // Each tree node leads to the element added on the data side.
            Assert.Equal(new[] { "Pump", "Valve" }, root.SearchServices().Children.Select(item => item.Name));
            // GetItemData maps a tree node back to the very object added on the data side, hence
            // Assert.Same.
            Assert.Same(added, p.GetItemData(root.SearchServices().Children[1]));
            Assert.Same(collector, p.GetItemData(service.SearchItemType(ItemType.Collectors).Children.Single()));
            Assert.Same(mailBox, p.GetItemData(service.SearchMailboxes().Children.Single()));
            Assert.Same(dataset, p.GetItemData(sd0.Parent.Children[1]));

            // Saving and rereading shows that the additions reached the file, with SD1 after SD0.
            Assert.True(p.SaveFile(file));
            Service saved = EciFileMgmt.ReadEciFile(file).eciData.Services[0];
            Assert.Equal("C1", saved.Collectors.Single().Name);
            Assert.Equal("MB1", saved.MailBoxes.Single().Name);
            Assert.Equal(new[] { "SD0", "SD1" }, saved.Datasets.Select(d => d.Name));
        }

        [Fact]
        public void RemoveElements()
        {
            string file = Path.Combine(dir, "Pump.xml");
            WriteFile(file, new XmlRoot
            {
                Tags = { new Tag { Name = "T1" } },
                Services =
                {
                    new Service
                    {
                        Name = "Pump",
                        Datasets =
                        {
                            new Dataset { Name = "SD0", TagRefs = { new TagRef { Name = "a" } } },
                            new Dataset { Name = "SD1", TagRefs = { new TagRef { Name = "b" }, new TagRef { Name = "c" } } }
                        }
                    }
                }
            });
            EciProjMgmt p = EciProjMgmt.ReadEciFile(file);
            XmlRoot data = p.eciList[0].eciData;
            TreeItem root = TreeItem.EciFileMgmt2TreeItem(p.eciList[0]);
            // The service, its Datasets node, the second dataset SD1, and that dataset's first
            // child, the TagRefs node.
            TreeItem sd1TagRefs = root.SearchItemType(ItemType.Service).SearchItemType(ItemType.Datasets).Children[1].Children[0];

            // The TagRefs of the second dataset of the service: only they go.
            Assert.Same(data.Services[0].Datasets[1].TagRefs, p.GetItemData(sd1TagRefs));
            p.RemoveDatasetTagRefs(sd1TagRefs);
            Assert.True(sd1TagRefs.Remove());
            Assert.Equal(new[] { "SD0", "SD1" }, data.Services[0].Datasets.Select(d => d.Name));
            Assert.Equal("a", data.Services[0].Datasets[0].TagRefs.Single().Name);
            // Only SD1's references go; SD0 keeps its own, and SD1 stays as a dataset.
            Assert.Empty(data.Services[0].Datasets[1].TagRefs);

            TreeItem tag = root.SearchTags().Children.Single();
            // A tag is removed the same way, first on the data and then on the tree.
            p.RemoveTag(tag);
            Assert.True(tag.Remove());
            Assert.Empty(data.Tags);
            Assert.Empty(root.SearchTags().Children);

            TreeItem service = root.SearchItemType(ItemType.Service);
            p.RemoveService(service);
            Assert.True(service.Remove());
            Assert.Empty(data.Services);
            Assert.Empty(root.SearchServices().Children);
            // Removing a node that is already out of the tree gives false.
            Assert.False(service.Remove());
        }
    }
}
