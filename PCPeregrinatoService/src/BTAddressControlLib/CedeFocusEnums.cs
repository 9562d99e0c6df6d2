namespace BTAddressControlLib {
    /// <summary>
    /// The kinds that CedeFocusEventArgs carries; nothing uses a value of them yet.
    /// </summary>
    internal enum Action {
    }

    internal enum Direction {
    }

    internal enum Selection {
    }
}
