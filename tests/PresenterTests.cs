/*
 * Drive FolderPresenter and FolderListPresenter through one view that implements both view
 * interfaces and records the feed the presenter sets and the code from its StatusCode event. Tests
 * that need the syndication service start it from folders.xml in the test output folder at the
 * consumer's fixed address and dispose the host afterwards. The other tests run with no service
 * listening.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Syndication;
using JalraNo.Feedsource.Model;
using JalraNo.Feedsource.Model.Enums;
using JalraNo.Feedsource.Web.Utils;
using JalraNo.Feedsource.Web.Utils.Presenters;
using JalraNo.Feedsource.Web.Utils.Views;
using Xunit;

// The tests share the stand-in's address, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalraNo.Feedsource.Tests
{
    public class PresenterTests
    {
        private static readonly Guid PhotosId = new Guid("3f2b8c1e-5a47-4d2e-9b61-0c7d4e8a1f01");

        private class TestView : IFolderView, IFolderListView
        {
            public IPrincipal User { get; set; }
            public string ApplicationUrl { get { return "http://localhost"; } }
            /// <summary>
            /// Fixed to Atom, so the format never depends on a query string.
            /// </summary>
            public SyndicationType Type { get { return SyndicationType.Atom; } }
            /// <summary>
            /// The folder id that folders.xml must hold, as the consumer test checks.
            /// </summary>
            public Guid Id { get { return PhotosId; } }
            public SyndicationFeed Syndication { get; set; }
            /// <summary>
            /// Stays null unless the presenter raises StatusCode, so a null value shows that no
            /// status was set.
            /// </summary>
            public int? StatusCode;

            public void OnStatusCode(object sender, StatusCodeEventArgs e)
            {
                StatusCode = e.StatusCode;
            }
        }

        private static ServiceHost StartService()
        {
            return SyndicationService.SyndicationService.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "folders.xml"));
        }

        private static TestView RunFolder()
        {
            // A principal with no roles, under a domain-qualified account name.
            var view = new TestView { User = new GenericPrincipal(new GenericIdentity(@"HOMESERVER\alice"), null) };
            var presenter = new FolderPresenter(view);
            presenter.StatusCode += view.OnStatusCode;
            presenter.InitView();
            return view;
        }

        [Fact]
        public void FolderGetsLicenseExpiredFeedFromService()
        {
            using ( StartService() )
            {
                TestView view = RunFolder();

                // The service reports no valid license, so the presenter is expected to hand over
                // this exact shared feed instance, not a copy.
                Assert.Same(SyndicationFormatter.LicenseInvalidFeed, view.Syndication);
                Assert.Null(view.StatusCode);
            }
        }

        [Fact]
        public void FolderWithoutServiceAnswers500()
        {
            // No host is open here, so the consumer's call fails and the presenter is expected to
            // answer 500 without setting a feed.
            TestView view = RunFolder();

            Assert.Equal(500, view.StatusCode);
            Assert.Null(view.Syndication);
        }

        [Fact]
        public void FolderListForUserWithoutRemoteAccessAnswers403()
        {
            var view = new TestView { User = new GenericPrincipal(new GenericIdentity(@"HOMESERVER\alice"), null) };
            var presenter = new FolderListPresenter(view);
            presenter.StatusCode += view.OnStatusCode;
            presenter.InitView();

            // GetRemoteAccessView in the referenced SDK returns NoAccess for any account, so 403
            // is expected with no service started.
            Assert.Equal(403, view.StatusCode);
            Assert.Null(view.Syndication);
        }

        [Fact]
        public void ConsumerReturnsFolderWithItsEventsIntact()
        {
            using ( StartService() )
            using ( var consumer = new SyndicationServiceConsumer() )
            {
                var folder = consumer.GetFolder(PhotosId);
                // Single throws unless the folder holds exactly one Renamed event.
                var renamed = folder.FolderItems.Single(i => i.Type == WatcherChangeTypes.Renamed);

                Assert.Equal(@"\\HOMESERVER\Photos", folder.Path);
                Assert.Equal(3, folder.FolderItems.Count);
                Assert.Equal(@"\\HOMESERVER\Photos\2026\sunset.jpg", renamed.Path);
                Assert.Equal(@"\\HOMESERVER\Photos\2026\IMG_0042.jpg", renamed.OldPath);
                Assert.Equal(new DateTime(2026, 12, 12, 18, 40, 0), renamed.Time);
                // An id absent from the data file comes back across the service as null, not as an
                // empty folder.
                Assert.Null(consumer.GetFolder(Guid.NewGuid()));
            }
        }
    }
}
