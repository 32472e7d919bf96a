namespace Framework.Publishing.Descriptors
{
  /// <summary>
  /// Raised by a queue item when one of its accounts is selected or deselected.
  /// </summary>
  public delegate void SelectionChangedEvent(object sender, AccountInfo account);
}
