/*
 * A timeline item that marks a jump into or out of a state off the sequential path, shown inside
 * another state's group. It points at the group named after its own state, builds a separate model
 * of that state, and takes its display date from the start or end of that state depending on the
 * direction. As an IFolderStateDateComparer it also lets GetParent place entries that fall inside
 * the jumped-to state's time range.
 */
using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Data;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;

namespace ZalvoVia.Mvc.Host.Models
{
    public class NonSquentialState : BaseFolderStateItem, IFolderStateDateComparer
    {
        public NonSquentialState(FolderState entity, FolderStateModel mainModel, NonSequentialStateDirection direction) : base(entity)
        {
            this.Id = entity.FolderStateId;
            this.MainModel = mainModel;
            // An unstarted state uses its creation date as the start.
            this.StartedDateTime = entity.StartedDateTime != null ? entity.StartedDateTime.GetValueOrDefault() : entity.CreatedOnDate;
            // An uncompleted state is treated as open until the moment of construction.
            this.EndDate = entity.CompletedDateTime != null ? entity.CompletedDateTime.GetValueOrDefault() : DateTime.Now;
            // A new model built from the same entity, separate from the one stored in MainModel.
            this.CurrentModel = new FolderStateModel(entity);
            this.Direction = direction;
            // A jump into the state is shown when it started, and a jump out when it ended.
            if (this.Direction == NonSequentialStateDirection.To)
            {
                this.DisplayDate = this.StartedDateTime;
            } 
            else
            {
                this.DisplayDate = this.EndDate;
            }
        }

        public FolderStateModel MainModel { get; set; }

        public DateTime StartedDateTime { get; set; }

        public DateTime EndDate { get; set; }

        public NonSequentialStateDirection Direction { get; set; }

        public override string ToString()
        {
            return "State changed " + Direction.ToString("g");
        }

        public FolderStateModel GetParent(DateTime dateTime)
        {
            // Same range as FolderStateModel.GetParent: exclusive start, inclusive end; a match
            // returns MainModel, which may itself be null.
            bool shouldReturn = this.StartedDateTime.Ticks < dateTime.Ticks && this.EndDate.Ticks >= dateTime.Ticks;
            return shouldReturn ? this.MainModel : null;
        }

        public FolderStateModel CurrentModel { get; set; }
    }
}
