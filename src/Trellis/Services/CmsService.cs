/*
 * Builds the main CMS view model for one user by reading the description and group list from the
 * CMS database, then overlaying that user's visibility settings from GetUserAuthorization onto
 * each group and its tables and links. The constructor takes repositories for several entity types
 * from a single unit of work and keeps them in fields next to the database handle.
 */
using DataModel;
using Staticlink.Cms.Database;
using Staticlink.Cms.Models;
using Staticlink.Net.Repositories;
using System.Collections.Generic;
using System.Linq;
using Trellis.Models;

namespace Trellis.Services
{
    public partial class CmsService : ICmsService
    {
        IGenericRepository<Attachment> attachmentsRepository_;
        IGenericRepository<AspNetUser> aspNetUsersRepository_;
        IGenericRepository<AspNetRole> aspNetRolesRepository_;
        IGenericRepository<Authorization> authorizationsRepository_;
        IGenericRepository<TrellisUserLog> trellisUserLogsRepository_;
        IGenericRepository<ErrorUserLog> errorUserLogsRepository_;

        /// <summary>
        /// The unit of work is dereferenced at once to create every repository, so a null one fails
        /// here rather than later.
        /// </summary>
        public CmsService(IUnitOfWork unitOfWork, IDatabase cmsDatabase)
        {
            unitOfWork_ = unitOfWork;
            cmsDatabase_ = cmsDatabase;

            aspNetUsersRepository_ = unitOfWork_.GenericRepository<AspNetUser>();
            aspNetRolesRepository_ = unitOfWork_.GenericRepository<AspNetRole>();
            authorizationsRepository_ = unitOfWork_.GenericRepository<Authorization>();
            attachmentsRepository_ = unitOfWork_.GenericRepository<Attachment>();
            trellisUserLogsRepository_ = unitOfWork_.GenericRepository<TrellisUserLog>();
            errorUserLogsRepository_ = unitOfWork_.GenericRepository<ErrorUserLog>();
        }

        public CmsViewModel GetMainCmsViewModel(string userProfileId)
        {
            var model = new CmsViewModel();
            model.Description = cmsDatabase_.GetDescription();
            var cmsGroups = cmsDatabase_.GetCmsGroups();
            // Changes the loaded groups in place, so the returned model carries the user-specific
            // ShowInMenu flags.
            ApplyUserAuthorization(userProfileId, cmsGroups);
            model.SlCmsGroups = cmsGroups;
            return model;
        }

        private IDatabase cmsDatabase_ { get; set; }
        private IUnitOfWork unitOfWork_ { get; set; }

        /// <summary>
        /// A group, table or link with no matching authorization entry keeps the ShowInMenu value
        /// it was loaded with. Names are compared with case-sensitive string Equals, and
        /// SingleOrDefault throws if two authorization entries share a name.
        /// </summary>
        private void ApplyUserAuthorization(string userProfileId, IList<GroupInfo> cmsGroups)
        {
            var authUserModel = GetUserAuthorization(userProfileId);
            foreach (var group in cmsGroups)
            {
                var authGroup = authUserModel.CmsGroups.SingleOrDefault(i => i.Name.Equals(group.Name));
                if (authGroup != null)
                {
                    group.ShowInMenu = authGroup.ShowInMenu;
                    // When the authorized group is hidden, its tables and links are not visited,
                    // so their flags stay as loaded.
                    if (authGroup.ShowInMenu)
                    {
                        if (group.TableItems != null)
                        {
                            foreach (var table in group.TableItems)
                            {
                                // Tables match on TableName; for example, a table named Orders
                                // whose authorization entry has Show false ends up hidden.
                                var authTable = authGroup.Tables.SingleOrDefault(i => i.Name.Equals(table.TableName));
                                if (authTable != null)
                                {
                                    table.ShowInMenu = authTable.Show;
                                }
                            }
                        }

                        if (group.LinkItems != null)
                        {
                            foreach (var link in group.LinkItems)
                            {
                                // Links match on LinkName.
                                var authLink = authGroup.Links.SingleOrDefault(i => i.Name.Equals(link.LinkName));
                                if (authLink != null)
                                {
                                    link.ShowInMenu = authLink.Show;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
