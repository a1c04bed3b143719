/*
 * Maps a track entity to the test_track table, with OldName naming entity_test_track. A track
 * holds an Id, a song name, and an author reached through a key-contained relationship to
 * TestPerson, whose Value the Author property reads and writes. GetActions returns an empty array,
 * so no actions are offered for a track, whatever user context or action types are passed.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    [ORMEntity("test_track", OldName = "entity_test_track")]
    public class TestTrack : AbstractFolderEntity
    {        
        [ORMPrimaryKeyFieldAttribute]
        private string id;

        [ORMFieldAttribute]
        string songName;

        ORMRelationship<TestPerson> author = new ORMRelationship<TestPerson>("author", ORMRelationshipType.KeyContained, false);

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public string SongName
        {
            get { return songName; }
            set { songName = value; }
        }

        public TestPerson Author
        {
            get { return author.Value; }
            set { author.Value = value; }
        }

        public TestTrack()
        {
        }
        public TestTrack(string songName, TestPerson author)
        {
            this.SongName = songName;
            this.Author = author;
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
