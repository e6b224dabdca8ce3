/*
 * Registers on the shared message bus for GameMessage only while enabled; Handle does nothing with
 * them.
 */
using Apex.Services;
using UnityEngine;

namespace OBREZA
{
  public class GameMessageLogger : MonoBehaviour, IHandleMessage<GameMessage>
  {
    void OnEnable()
    {
      GameServices.messageBus.Subscribe(this);
    }

    void OnDisable()
    {
      GameServices.messageBus.Unsubscribe(this);
    }
    
    public void Handle(GameMessage message)
    {
    }
  }
}
