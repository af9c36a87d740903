/*
 * Adds Get/Set method wrappers over the SymmetricAlgorithm properties and changes how Mode
 * assignment is stored for the subclass ciphers.
 */
using System.Security.Cryptography;

namespace App.Markup {
internal abstract class BaseSymmetricAlgorithm : SymmetricAlgorithm {
  // ACCESSOR METHODS

  public virtual int GetKeySize() {
    int size = KeySize;
    return size;
  }

  public virtual void SetKeySize(int size) {
    KeySize = size;
  }


  public virtual int GetBlockSize() {
    int size = BlockSize;
    return size;
  }

  public virtual void SetBlockSize(int size) {
    BlockSize = size;
  }

  public virtual int GetFeedbackSize() {
    int size = FeedbackSize;
    return size;
  }

  public virtual void SetFeedbackSize(int size) {
    FeedbackSize = size;
  }

  public virtual byte[] GetIV() {
    byte[] iv = IV;
    return iv;
  }

  public virtual void SetIV(byte[] iv) {
    // Stores a copy, so later changes to the caller's array do not alter the IV in use.
    IV = (byte[])iv.Clone();
  }

  public virtual byte[] GetKey() {
    byte[] key = Key;
    return key;
  }

  public virtual void SetKey(byte[] key) {
    Key = (byte[])key.Clone();
  }

  public override CipherMode Mode {
    get {
      CipherMode mode = base.Mode;
      return mode;
    }
    set {
      // base.Mode runs only for values other than CTS and the CBC-to-CFB range, while ModeValue is
      // written in every case, so CBC, ECB, OFB, CFB and CTS are stored without passing through
      // base.Mode.
      if (!(value == CipherMode.CTS || ((int)value >= (int)CipherMode.CBC &&
      (int)value <= (int)CipherMode.CFB))) {
        base.Mode = value;
      }
      ModeValue = value;
    }
  }
}
}
