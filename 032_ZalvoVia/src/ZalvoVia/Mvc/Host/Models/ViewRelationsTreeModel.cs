/*
 * Loads the relations of one account, group or relation-info source into tree nodes. The tree asks
 * for them through Initialize. The initialized field has three states: null means not started,
 * false means loading or failed, and true means loaded. Loading runs on the calling thread.
 * Failures are reported through InitializeError instead of being thrown, and Nodes then stays
 * empty.
 */
using TorveNor.ServiceLayer.Services.Relations;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoVia.Mvc.Host.Tree;
using ZalvoVia.Mvc.Host.Models.Tree;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ViewRelationsTreeModel : IHtmlTreeAsyncModel
    {
        public AbstractUserContext UserContext { get; set; }
        private ViewRelationsActionSourceType sourceType;
        private string sourceId;
        public ViewRelationsTreeModel(ViewRelationsActionSourceType sourceType, string sourceId)
        {
            this.sourceType = sourceType;
            this.sourceId = sourceId;
        }

        /// <summary>
        /// Tri-state guard: it is set to false before loading and to true only after success.
        /// </summary>
        private bool? initialized = null;
        public void Initialize()
        {
            // Any call after the first does nothing, even when the first load failed, so a failed
            // tree is never reloaded by this method.
            if (this.initialized != null) return;
            this.initialized = false;

            UserContext = UserContextHolder.GetCurrent();
            // The user context has to be captured before loading, because every service call below
            // uses it.
            InitializeAsync();
        }

        private IHtmlNodeModel[] nodes = null;
        private void InitializeAsync()
        {
            try
            {
                var service = global::ZalvoVia.Mvc.Host.Helpers.ServiceHolder.RelationService;

                Relation[] relations = null;

                // Any other source type leaves relations null, and the loop then runs over an
                // empty array.
                if (this.sourceType == ViewRelationsActionSourceType.Account)
                    relations = service.GetRelationsForAccount(UserContext, sourceId, true);
                else if (this.sourceType == ViewRelationsActionSourceType.Group)
                    relations = service.GetRelationsForGroup(UserContext, sourceId);
                else if (this.sourceType == ViewRelationsActionSourceType.Relation)
                    relations = service.GetRelationsByRelationInfoId(UserContext, sourceId);

                var res = new List<IHtmlNodeModel>();
                foreach (var r in relations ?? new Relation[0])
                {
                    // "n/a" stays as the target name when the target account or group is not
                    // found.
                    var accountGourpName = "n/a";
                    if (r.RelationType == RelationType.ToAccount)
                    {
                        var acc = global::ZalvoVia.Mvc.Host.Helpers.ServiceHolder.AccountService.GetByID(UserContext, r.ToAccountId);
                        if (acc != null)
                            accountGourpName = acc.EntityName;
                    }
                    else if (r.RelationType == RelationType.ToGroup)
                    {
                        var group = global::ZalvoVia.Mvc.Host.Helpers.ServiceHolder.GroupService.GetByID(UserContext, r.ToGroupId);
                        if (group != null)
                            accountGourpName = group.EntityName;
                    }

                    // Looks up the relation definition by RelationInfoId to get the name shown on
                    // the arrow of the label.
                    var relation = service.GetByID(UserContext, r.RelationInfoId);
                    res.Add(new ViewRelationsNodeModel(
                        r is AccountRelation ? ViewRelationsActionSourceType.Account : ViewRelationsActionSourceType.Group,
                        relation == null ? "n/a" : relation.EntityName,

                        r.RelationType == RelationType.ToAccount ? ViewRelationsActionSourceType.Account : ViewRelationsActionSourceType.Group,
                        r.RelationType == RelationType.ToAccount ? r.ToAccountId : r.ToGroupId,
                        accountGourpName
                        ));
                }

                nodes = res.ToArray();

                this.initialized = true;
            }
            catch (Exception ex)
            {
                // The error is raised to subscribers and then dropped; nodes stays null, so Nodes
                // returns an empty array and IsInitialized stays false.
                InitializeError?.Invoke(this, new HtmlTreeAsyncModelErrorArgs(ex));
            }
        }

        public event EventHandler Initialized;

        public event EventHandler<HtmlTreeAsyncModelErrorArgs> InitializeError;

        public bool IsInitialized { get { return this.initialized == true; } }



        public IHtmlNodeModel[] Nodes
        {
            // Never null: an empty array is returned before loading and after a failed load.
            get { return nodes ?? new IHtmlNodeModel[0]; }
        }
    }
}
