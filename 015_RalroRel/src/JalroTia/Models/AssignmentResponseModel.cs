/*
 * Carries a response name together with an assignment's name and notes.
 */
namespace JalroTia.Models
{
    public class AssignmentResponseModel
    {
        public string ResponseName { get; set; }
        public string AssignmentName { get; set; }
        public string AssignmentNotes { get; set; }
    }
}
