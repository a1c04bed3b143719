/*
 * A marker placed in another state's column to show a move into or out of the normal state
 * sequence. A To marker sits at the moved state's start and a From marker at its end. Through
 * GetParent, an entry dated within the moved state's span resolves to that state's column,
 * MainModel.
 */
using System;
using Welnotec.Components.Page.Activity;
using TorveNor.ServiceLayer.Services.Folder;

namespace ZalvoVia.Mvc.Host.Models
{
    public class NonSquentialState : BaseFolderStateItem, IFolderStateDateComparer
    {
        public FolderStateModel MainModel { get; set; }

        public DateTime StartedDateTime { get; set; }
        public DateTime EndDate { get; set; }

        public FolderStateModel CurrentModel { get; set; }

        public NonSquentialState(FolderState entity, FolderStateModel mainModel, NonSequentialStateDirection direction, FolderTimelineSortOrder orderBy) : base(entity, orderBy)
        {
            this.Id = entity.FolderStateId;
            this.MainModel = mainModel;
            // A state without a start time falls back to its creation date, and an unfinished
            // state ends now.
            this.StartedDateTime = entity.StartedDateTime ?? entity.CreatedOnDate;
            this.EndDate = entity.CompletedDateTime ?? DateTime.Now;
            this.CurrentModel = new FolderStateModel(entity);
            this.Direction = direction;

            if (this.Direction == NonSequentialStateDirection.To)
                this.DisplayDate = this.StartedDateTime;
            else
            {
                this.DisplayDate = this.EndDate;
            }
        }

        public NonSequentialStateDirection Direction { get; set; }

        public override string ToString()
        {
            return "State changed " + Direction.ToString("g");
        }

        /// <summary>
        /// Returns MainModel, which may be null, when the date falls after the start and no later
        /// than the end.
        /// </summary>
        public FolderStateModel GetParent(DateTime dateTime)
        {
            if (this.StartedDateTime.Ticks < dateTime.Ticks && this.EndDate.Ticks >= dateTime.Ticks)
                return this.MainModel;

            return null;
        }
    }
}
