using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    /// <summary>
    /// Album entity of the basic data layer tests: its tracks are stored with it through a
    /// one-to-many relationship.
    /// </summary>
    [ORMEntity("test_album")]
    public class TestAlbum : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;

        [ORMField]
        private string title;

        private ORMOneToManyRelationship<TestTrack> tracks = new ORMOneToManyRelationship<TestTrack>("album_id", false);

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public TestTrack[] Tracks
        {
            get { return tracks.Items; }
            set { tracks.Items = value; }
        }
    }
}
