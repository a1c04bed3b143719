using TorveNor.ServiceLayer.Actions;
using System.Collections.Generic;

namespace RalroRel.Models.Home
{
    /// <summary>
    /// Assignment input model
    /// </summary>
    public class RunAssignmentModel : OpenElementRegistrationModel
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public RunAssignmentModel()
        {
        }

        /// <summary>
        /// Constructor with the window size
        /// </summary>
        public RunAssignmentModel(string sizeX, string sizeY) : base(sizeX, sizeY)
        {
          // The action list is created only by this constructor. The default constructor leaves it
          // null.
          this.AssignmentActions = new List<ActionHeader>();
        }
        /// <summary>
        /// Assignment Id
        /// </summary>
        public string AssignmentId { get; set; }
        /// <summary>
        /// Action display name
        /// </summary>
        public string ActionUniqueName { get; set; }
        /// <summary>
        /// Login As Link
        /// </summary>
        public bool ShowLoginAsLink { get; set; }
        /// <summary>
        /// Whether this assignment is assigned to guest
        /// </summary>
        public bool IsAssignedToGuest { get; set; }

        /// <summary>
        /// Holds the actions offered for the assignment.
        /// </summary>
        public List<ActionHeader> AssignmentActions { get; set; }
    }
}
