/// <summary>
/// One entry of a LogFilterOnTopicLevel: topicName is "subsystem:topic" in one string.
/// </summary>
public class TopicAndLevel {
  public TopicAndLevel(string topicName, byte topicLevel) {
    this.topicName = topicName;
    this.topicLevel = topicLevel;
  }

  public string topicName { get; set; }
  public byte topicLevel { get; set; }
}
