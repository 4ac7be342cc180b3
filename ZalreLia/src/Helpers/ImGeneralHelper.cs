/*
 * Writes tag data into audio files of several formats, mostly from an ID3v2 cache file already
 * written to disk. Most writers load the target file and the cache into a new IMAudioFile built
 * with DefaultTagModes. They copy the ID3v2 fields into the target format's tag through
 * ValviDexHelpers.SetTagFieldsFromGetter and then save, rewriting the file or handing it to a
 * format class. The source IMAudioFile supplies settings, the field mapper and the current layout
 * of the file. The APE, M4A, Wave, FLAC and MPEG writers share a read-only check, and
 * UpdateFileTimeOnSave decides whether the old creation time is put back. The MPEG path first
 * gathers cache bytes, then either patches the file in place or rebuilds it.
 */
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.Aiff;
using ZalreLia.AudioFormats.DSF;
using ZalreLia.AudioFormats.M4A;
using ZalreLia.TagFormats;
using ZalreLia.TagFormats.APEv2;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.M4A;
using ZalreLia.TagFormats.Vorbis;
using ZalreLia.TagFormats.Wave;

namespace ZalreLia.Helpers
{
    public static class ImGeneralHelper
    {
        /// <summary>
        /// Builds a new Id3V2TagModes on every get, so a caller that changes the returned object
        /// does not affect later callers. The writers below use it for the temporary IMAudioFile
        /// instances that load cache files.
        /// </summary>
        public static Id3V2TagModes DefaultTagModes
        {
            get
            {
                Id3V2TagModes id3v2TagModes = new Id3V2TagModes();
                id3v2TagModes.CompatibleMode = true;
                id3v2TagModes.SaveId3V24 = true;
                id3v2TagModes.SaveInUnicode = true;
                return id3v2TagModes;
            }
        }

        /// <summary>
        /// Returns an empty string when af's ID3v2 tag has no TXXX frame for key. Otherwise it
        /// returns the frame content.
        /// </summary>
        public static string GetTxxxContent(string key, IMAudioFile af)
        {
            var result = string.Empty;
            var frame = af.Id3V2Tag.FindTxxxFrame(key);
            if (frame != null)
            {
                result = frame.Content;
                // Content is cut only when it holds a NUL. It is cut at the first NUL, then
                // trailing NULs and spaces are trimmed, so "-6.5 dB \0x" gives "-6.5 dB". Content
                // without a NUL is returned as is, untrimmed.
                var pos = result.IndexOf('\0');
                if (pos != -1)
                {
                    result = result.Substring(0, pos).Trim(['\0', ' ']);
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrite audio file structure using cached version of APEV2 tag to create new file
        /// then overwrite the original file with it
        /// </summary>
        private static void ApplyCachedApe2Tag(this IMAudioFile source, string filename, string id3V1CacheName, string apeCacheFile)
        {
            // With no settings object, the file time counts as updated and the old creation time
            // is not restored.
            var updateTime = true;
            if (source.ValviDexSettings is not null)
            {
                updateTime = source.ValviDexSettings.UpdateFileTimeOnSave;
            }
            // The creation time is read before any write so that it can be put back at the end
            // when updateTime is false.
            var oldCreated = System.IO.File.GetCreationTime(filename);

            long apeSize = new System.IO.FileInfo(apeCacheFile).Length;
            long filesize = new System.IO.FileInfo(filename).Length;
            // newSize is the audio length plus the new APE tag. When it is at least the current
            // file length, the tags are written over the old tail from AudioEndPosition without
            // truncating. Otherwise the else branch recreates the file, which truncates it, so no
            // stale bytes stay at the end.
            long newSize = source.AudioDataSize + apeSize;
            byte[] id3V1Data = null;
            byte[] apeData = new byte[apeSize];
            // The ID3v1 cache is optional. Without it, the file's own ID3v1 tag is written back
            // from source after the APE and Lyrics3 data.
            if (System.IO.File.Exists(id3V1CacheName))
            {
                System.IO.FileStream id3V1Stream = new System.IO.FileStream(id3V1CacheName, System.IO.FileMode.Open);
                id3V1Data = new byte[id3V1Stream.Length];
                id3V1Stream.ReadExactly(id3V1Data, 0, id3V1Data.Length);
                id3V1Stream.Close();
            }
            // The APE cache is opened with no existence check, so the caller must have written it
            // first. WriteApeTagToFileFromId3V2Tag does this just before calling here.
            System.IO.FileStream apeStream = new System.IO.FileStream(apeCacheFile, System.IO.FileMode.Open);
            apeStream.ReadExactly(apeData, 0, apeData.Length);
            apeStream.Close();
            if (newSize >= filesize)
            {
                // we can simply attach the ape tag to the ends ow the file
                var fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite)
                {
                    Position = source.AudioEndPosition
                };
                // Trailing tags go in a fixed order after the audio: APE, then Lyrics3 if present,
                // then ID3v1 from the cache or from source.
                fileStream.Write(apeData, 0, apeData.Length);
                if (source.Lyrics3Tag.Exists)
                {
                    source.Lyrics3Tag.SaveToStream(fileStream);
                }
                if (id3V1Data != null)
                {
                    fileStream.Write(id3V1Data, 0, id3V1Data.Length);
                }
                else if (source.Id3V1Tag.Exists)
                {
                    source.Id3V1Tag.SaveToStream(fileStream);
                }

                fileStream.Close();
            }
            else
            {
                // we can't append the tag to the end so we have to rewrite the file, keeping a
                // leading ID3v2 tag with the audio
                byte[] audioData = new byte[source.AudioEndPosition];
                // Everything from offset 0 up to AudioEndPosition is buffered in memory, so a
                // leading ID3v2 tag is kept with the audio in the rewritten file.
                var fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite)
                {
                    Position = 0
                };
                fileStream.ReadExactly(audioData, 0, audioData.Length);
                fileStream.Close();
                // FileMode.Create truncates the file. This is safe only because the prefix was
                // fully read into audioData and the stream closed just above.
                fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create);
                fileStream.Write(audioData, 0, audioData.Length);
                fileStream.Write(apeData, 0, apeData.Length);
                if (source.Lyrics3Tag.Exists)
                {
                    source.Lyrics3Tag.SaveToStream(fileStream);
                }
                if (id3V1Data != null)
                {
                    fileStream.Write(id3V1Data, 0, id3V1Data.Length);
                }
                else if (source.Id3V1Tag.Exists)
                {
                    source.Id3V1Tag.SaveToStream(fileStream);
                }

                fileStream.Close();
            }
            // The creation time captured before writing is restored only when the settings ask not
            // to update file times.
            if (!updateTime)
            {
                System.IO.File.SetCreationTime(filename, oldCreated);
            }
        }

        public static void WriteApeTagToFileFromId3V2Tag(this IMAudioFile source, string filename, string id3V1CacheName,
            string id3V2CacheName, bool copyOriginalFields = false)
        {
            // If the file is read-only, the attribute is removed only when settings exist and
            // allow overriding it. Otherwise an IOException is thrown before anything is read or
            // written.
            var isReadOnly = ValviDexHelpers.FileIsReadOnly(filename);
            var readOnlyAttribRemoved = false;
            if (isReadOnly)
            {
                if (source.ValviDexSettings is not null)
                {
                    if (source.ValviDexSettings.OverrideReadOnlyAttributeOnSave)
                    {
                        readOnlyAttribRemoved = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
                    }
                }
                if (!readOnlyAttribRemoved)
                {
                    throw new System.IO.IOException("File is read only");
                }
            }

            // The new APE tag starts empty and is bound to the same settings and field mapper as
            // source.
            var apeTag = new APEv2Tag();
            apeTag.BindInterfaces(source.ValviDexSettings, source.CustomFieldMapper);
            var loadedTags = false;
            var audioFile = new IMAudioFile(DefaultTagModes, source.ValviDexSettings, source.CustomFieldMapper);
            // With copyOriginalFields, every existing APE field of the file is copied first.
            // Either way the file is loaded once; loadedTags only prevents a second load.
            if (copyOriginalFields)
            {
                audioFile.LoadFile(filename);
                if (audioFile.GetTags().ApeV2)
                {
                    apeTag.CopyFrom(audioFile.APEv2Tag);
                }
                loadedTags = true;
            }
            if (!loadedTags)
            {
                audioFile.LoadFile(filename);
            }

            // CopyNeededFields runs whether or not everything was copied, so the fields it picks
            // are carried over from the old APE tag in both cases.
            if (audioFile.GetTags().ApeV2)
            {
                apeTag.CopyNeededFields(audioFile.APEv2Tag);
            }

            // Loading the cache replaces audioFile's tags with the cache's, so the mapping below
            // reads the cache's ID3v2 tag. Without a cache it reads the file's own ID3v2 tag.
            if (System.IO.File.Exists(id3V2CacheName))
            {
                audioFile.LoadFile(id3V2CacheName);
            }

            // Only frames whose key holds "H2_" are emptied here; the other copied fields are kept
            // unless SetTagFieldsFromGetter sets them from the ID3v2 cache.
            apeTag.ClearFrames();
            // The APE cache sits beside the ID3v2 cache with the extension changed, e.g.
            // "song.id3" becomes "song.ape2". FileMode.Create below overwrites any earlier one.
            string apeCacheFile = System.IO.Path.ChangeExtension(id3V2CacheName, ".ape2");            

            ValviDexHelpers.SetTagFieldsFromGetter(audioFile.Id3V2Tag, apeTag);
            System.IO.FileStream apeCacheStream = new System.IO.FileStream(apeCacheFile, System.IO.FileMode.Create);
            apeTag.SaveToStream(apeCacheStream);
            apeCacheStream.Close();
            // The target is reloaded so that AudioEndPosition, AudioDataSize, Lyrics3Tag and
            // Id3V1Tag describe the real file, not the cache, before ApplyCachedApe2Tag uses them.
            audioFile.LoadFile(filename);
            ApplyCachedApe2Tag(audioFile, filename, id3V1CacheName, apeCacheFile);
            // The read-only attribute is put back only if this call removed it.
            if (readOnlyAttribRemoved)
            {
                ValviDexHelpers.AddReadOnlyAttribute(filename);
            }
        }

        public static void WriteOggTagFromId3V2Cache(this IMAudioFile source, string filename, string cacheName)
        {
            // Unlike the other writers, this loads the cache without checking that it exists and
            // does no read-only check before OggTag.SaveTag receives the cache's ID3v2 tag.
            var cacheFile = new IMAudioFile(DefaultTagModes, source.ValviDexSettings, source.CustomFieldMapper);
            cacheFile.LoadFile(cacheName);
            source.OggTag.SaveTag(filename, cacheFile.Id3V2Tag);
        }

        public static void WriteWmaTagFromId3V2Cache(this IMAudioFile source, string filename, string cacheName)
        {
            // Same flow as the Ogg writer, but the cache's ID3v2 tag is handed to WmaTag.SaveTag.
            var cacheFile = new IMAudioFile(DefaultTagModes, source.ValviDexSettings, source.CustomFieldMapper);
            cacheFile.LoadFile(cacheName);
            source.WmaTag.SaveTag(filename, cacheFile.Id3V2Tag);
        }

        public static void WriteM4ATagToFileFromId3V2Tag(this IMAudioFile source, string filename, string id3V2CacheName)
        {
            // The read-only handling is the same as in the APE writer: remove the attribute if
            // settings allow, else throw IOException.
            var isReadOnly = ValviDexHelpers.FileIsReadOnly(filename);
            var readOnlyAttribRemoved = false;
            if (isReadOnly)
            {
                if (source.ValviDexSettings is not null)
                {
                    if (source.ValviDexSettings.OverrideReadOnlyAttributeOnSave)
                    {
                        readOnlyAttribRemoved = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
                    }
                }
                if (!readOnlyAttribRemoved)
                {
                    throw new System.IO.IOException("File is read only");
                }
            }

            var createCopy = false;
            var cacheFile = new IMAudioFile(DefaultTagModes, source.ValviDexSettings, source.CustomFieldMapper);
            var m4aFile = new M4AAudioFile();
            var m4aCopy = new M4AAudioFile();
            // GetTempFileName creates an empty temporary file. The new M4A is built there and
            // replaces the original only when createCopy becomes true.
            var cacheFileName = System.IO.Path.GetTempFileName();
            bool shiftChunkOffsets = false, metaShrinks = false;
            uint sizeChange = 0;
            var needsInitialVersion = false;
            // The first parse only checks whether a meta atom exists or can be created. LoadStco
            // also loads the chunk offset table that may need shifting later.
            using (var inputStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                m4aFile.LoadStco = true;
                m4aFile.LoadFromStream(inputStream, filename, 0);
                var initialMetaAtom = m4aFile.MetaAtom ?? m4aFile.CreateMetaAtom();
                if (initialMetaAtom is null)
                {
                    needsInitialVersion = true;
                }
            }

            if (needsInitialVersion)
            {
                // If no meta atom can be found or created, TagLib# saves a placeholder title,
                // which writes metadata into the file. The second parse below then reads the
                // changed file.
                var tagLibFile = TagLib.File.Create(filename);
                tagLibFile.Tag.Title = "temp";
                tagLibFile.Save();
                tagLibFile.Dispose();
            }

            // The file is parsed again because it may have been changed by TagLib# above, and the
            // meta atom's offset and size must match the current bytes.
            using (var inputStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            using (var outputStream = new System.IO.FileStream(cacheFileName, System.IO.FileMode.Create))
            {
                m4aFile.LoadStco = true;
                m4aFile.LoadFromStream(inputStream, filename, 0);
                var metaAtom = m4aFile.MetaAtom ?? m4aFile.CreateMetaAtom();
                // If there is still no meta atom, nothing is written: createCopy stays false, the
                // original file is untouched and the read-only attribute is not restored.
                if (metaAtom is not null)
                {
                    var m4aTag = new M4ATag(source.ValviDexSettings, source.CustomFieldMapper);
                    // Reading starts 8 bytes past the meta atom's offset, skipping the atom's
                    // 4-byte size and 4-byte type header.
                    m4aTag.LoadFromStream(inputStream, filename, System.IO.SeekOrigin.Begin, (int)metaAtom.Offset + 8);
                    if (System.IO.File.Exists(id3V2CacheName))
                    {
                        cacheFile.LoadFile(id3V2CacheName);
                    }
                    ValviDexHelpers.SetTagFieldsFromGetter(cacheFile.Id3V2Tag, m4aTag);
                    // stco entries are absolute file offsets into the media data. When moov comes
                    // before mdat, resizing meta inside moov moves mdat, so every entry must shift
                    // by sizeChange. When moov follows mdat, the media does not move.
                    shiftChunkOffsets = !m4aFile.MoovAtomAppearsAfterMdatAtom;
                    // sizeChange is stored as an unsigned magnitude, and metaShrinks records the
                    // direction. For example, an old meta of 500 and a new meta of 420 give a
                    // sizeChange of 80 with metaShrinks true, so each parent size shrinks by 80.
                    metaShrinks = metaAtom.Size > m4aTag.MetaDataSize;
                    if (metaShrinks)
                    {
                        sizeChange = metaAtom.Size - m4aTag.MetaDataSize;
                    }
                    else
                    {
                        sizeChange = m4aTag.MetaDataSize - metaAtom.Size;
                    }
                    // The output gets the bytes before meta unchanged, then the new meta, then
                    // everything after the old meta. For example, meta at 1,000 with size 500
                    // means bytes 0 to 999 are copied and the input resumes at 1,500.
                    inputStream.Position = 0;
                    ValviDexHelpers.CopyStream(inputStream, outputStream, metaAtom.Offset);
                    m4aTag.SaveToStream(outputStream);
                    inputStream.Position = metaAtom.Offset + metaAtom.Size;
                    var bytesAfterMeta = inputStream.Length - inputStream.Position;
                    if (bytesAfterMeta > 0)
                    {
                        ValviDexHelpers.CopyStream(inputStream, outputStream, bytesAfterMeta);
                    }
                    // Each enclosing atom starts before meta, so its offset is the same in the
                    // output. Its 4-byte big-endian size field at that offset is overwritten with
                    // the old size plus or minus sizeChange, walking up until ParentAtom returns
                    // null.
                    var parent = metaAtom;
                    while (parent is not null)
                    {
                        parent = m4aFile.ParentAtom(parent);
                        if (parent is not null)
                        {
                        outputStream.Position = parent.Offset;
                            uint newSize;
                            if (metaShrinks)
                            {
                                newSize = parent.Size - sizeChange;
                            }
                            else
                            {
                                newSize = parent.Size + sizeChange;
                            }
                            // Casting to int keeps the same 32 bits, so sizes above int.MaxValue
                            // are written with the same bytes as the uint.
                            M4AHelpers.WriteBigEndian(outputStream, (int)newSize);
                        }
                    }
                    createCopy = true;
                }
            }

            if (shiftChunkOffsets)
            {
                // The temporary copy is parsed to find where its stco atom now lies, since that
                // atom may have moved if it follows meta. The stream is placed 8 bytes past that
                // offset.
                using (var copyStream = new System.IO.FileStream(cacheFileName, System.IO.FileMode.Open))
                {
                    copyStream.Position = 0;
                    m4aCopy.LoadStco = true;
                    m4aCopy.LoadFromStream(copyStream, cacheFileName, 0);

                    var copyStco = m4aCopy.M4AstcoAtom;
                    var stco = m4aFile.M4AstcoAtom;
                    copyStream.Position = copyStco.Offset;
                    copyStream.Position += 8;
                    // Values come from the original file's stco list and are adjusted by
                    // sizeChange, then written as 4-byte big-endian entries. For example, an entry
                    // of 40,000 with meta growing by 120 becomes 40,120.
                    for (var i = 0; i < stco.NumberOfEntries; i++)
                    {
                        if (metaShrinks)
                        {
                            stco.ChunkList[i] = stco.ChunkList[i] - sizeChange;
                        }
                        else
                        {
                            stco.ChunkList[i] = stco.ChunkList[i] + sizeChange;
                        }
                        M4AHelpers.WriteBigEndian(copyStream, (int)stco.ChunkList[i]);
                    }
                }
            }

            // The original is deleted and the temporary file moved into its place. When file times
            // must not change, the old creation time is first copied onto the temporary file so
            // that it survives the move.
            if (createCopy)
            {
                var updateTime = true;
                if (source.ValviDexSettings is not null)
                {
                    updateTime = source.ValviDexSettings.UpdateFileTimeOnSave;
                }
                if (!updateTime)
                {
                    var oldDate = System.IO.File.GetCreationTime(filename);
                    System.IO.File.SetCreationTime(cacheFileName, oldDate);
                }
                System.IO.File.Delete(filename);
                System.IO.File.Move(cacheFileName, filename);
                if (readOnlyAttribRemoved)
                {
                    ValviDexHelpers.AddReadOnlyAttribute(filename);
                }
            }
        }

        public static void WriteWaveTagFromId3V2Cache(this IMAudioFile source, string filename, string cacheName, bool copyOriginalFields = false, IValviDexLogger log = null)
        {
            // The read-only handling is the same as in the other writers. Here the
            // removed-attribute flag is passed to WaveAudioFile.SaveTag instead of being restored
            // in this method.
            var isReadOnly = ValviDexHelpers.FileIsReadOnly(filename);
            var readOnlyAttribRemoved = false;
            if (isReadOnly)
            {
                if (source.ValviDexSettings is not null)
                {
                    if (source.ValviDexSettings.OverrideReadOnlyAttributeOnSave)
                    {
                        readOnlyAttribRemoved = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
                    }
                }
                if (!readOnlyAttribRemoved)
                {
                    throw new System.IO.IOException("File is read only");
                }
            }

            var audioFile = new IMAudioFile(DefaultTagModes, source.ValviDexSettings, source.CustomFieldMapper);
            var loadedTags = false;
            var waveTag = new WaveTag(source.ValviDexSettings, source.CustomFieldMapper);
            // With copyOriginalFields, every field of the existing wave tag is copied. The file is
            // loaded exactly once either way, then CopyNeededFields carries over the fields it
            // selects.
            if (copyOriginalFields)
            {
                audioFile.LoadFile(filename);
                if (audioFile.GetTags().Wave)
                {
                    waveTag.CopyFrom(audioFile.WaveTag);
                }
                loadedTags = true;
            }
            if (!loadedTags)
            {
                audioFile.LoadFile(filename);
            }

            if (audioFile.GetTags().Wave)
            {
                waveTag.CopyNeededFields(audioFile.WaveTag);
            }

            // With a cache, audioFile now holds the cache's tags. Integer wave tags are cleared
            // there when ForceClearWaveIntergerTags is set, before mapping.
            if (System.IO.File.Exists(cacheName))
            {
                audioFile.LoadFile(cacheName);
                if (source.ValviDexSettings is not null)
                {
                    if (source.ValviDexSettings.ForceClearWaveIntergerTags)
                    {
                        audioFile.ClearWaveIntegerTags();
                    }
                }
            }
            else
            {
                // Without a cache, the fields copied above are discarded and audioFile's wave tag
                // is cleared, so the mapping only adds what the file's ID3v2 tag holds.
                waveTag.Clear();
                audioFile.ClearWaveTag();
            }

            ValviDexHelpers.SetTagFieldsFromGetter(audioFile.Id3V2Tag, waveTag);
            var updateTime = true;
            if (source.ValviDexSettings is not null)
            {
                updateTime = source.ValviDexSettings.UpdateFileTimeOnSave;
            }
            // The path, the built tag, the time flag, the read-only flag, the logger and the cache
            // name all go to WaveAudioFile.SaveTag, which does the actual write.
            source.WaveAudioFile.SaveTag(filename, waveTag, updateTime, readOnlyAttribRemoved, log, cacheName);
        }

        public static void WriteVorbisTagForFlacFileFromId3V2Cache(this IMAudioFile source, string filename, string cacheName, string vendorName, bool copyOriginalFields = false)
        {
            // The read-only check follows the same pattern: remove the attribute only when
            // settings allow it, else throw IOException.
            var isReadOnly = ValviDexHelpers.FileIsReadOnly(filename);
            var readOnlyAttribRemoved = false;
            if (isReadOnly)
            {
                if (source.ValviDexSettings is not null)
                {
                    if (source.ValviDexSettings.OverrideReadOnlyAttributeOnSave)
                    {
                        readOnlyAttribRemoved = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
                    }
                }
                if (!readOnlyAttribRemoved)
                {
                    throw new System.IO.IOException("File is read only");
                }
            }

            var loadedTags = false;
            var vorbisTag = new VorbisTag(source.ValviDexSettings, source.CustomFieldMapper);
            var audioFile = new IMAudioFile(DefaultTagModes, source.ValviDexSettings, source.CustomFieldMapper);
            // With copyOriginalFields, every existing Vorbis field is copied first. Either way the
            // original file is loaded once, which the FLAC layout reads below depend on.
            if (copyOriginalFields)
            {
                audioFile.LoadFile(filename);
                if (audioFile.GetTags().Vorbis)
                {
                    vorbisTag.CopyFrom(audioFile.VorbisTag);
                }
                loadedTags = true;
            }
            if (!loadedTags)
            {
                audioFile.LoadFile(filename);
            }

            // FLAC layout facts are read from the original file before audioFile is reloaded from the
            // cache, because after that reload they would describe the cache.
            var hasPadding = audioFile.FlacAudioFile.HasPadding;
            var rawStart = audioFile.FlacAudioFile.RawDataStart;
            var hasUnknown = audioFile.FlacAudioFile.HasUnknownBlocks;
            var howManyUnknown = audioFile.FlacAudioFile.NumberOfUnknownBlocks;

            if (audioFile.GetTags().Vorbis)
            {
                vorbisTag.CopyNeededFields(audioFile.VorbisTag);
            }

            if (System.IO.File.Exists(cacheName))
            {
                audioFile.LoadFile(cacheName);
            }            

            // RemoveExistingVorbisFieldsOnSave clears the tag after CopyFrom and CopyNeededFields,
            // so it also drops the fields those calls copied.
            if (source.ValviDexSettings is not null)
            {
                if (source.ValviDexSettings.RemoveExistingVorbisFieldsOnSave)
                {
                    vorbisTag.ClearTag();
                }

                // The four ReplayGain fields are set from TXXX frames of the loaded ID3v2 tag,
                // which is the cache's when one exists. A missing frame gives an empty string.
                if (source.ValviDexSettings.ForceSaveGainTags)
                {
                    vorbisTag.SetField("REPLAYGAIN_ALBUM_GAIN", GetTxxxContent("REPLAYGAIN_ALBUM_GAIN", audioFile));
                    vorbisTag.SetField("REPLAYGAIN_TRACK_GAIN", GetTxxxContent("REPLAYGAIN_TRACK_GAIN", audioFile));
                    vorbisTag.SetField("REPLAYGAIN_ALBUM_PEAK", GetTxxxContent("REPLAYGAIN_ALBUM_PEAK", audioFile));
                    vorbisTag.SetField("REPLAYGAIN_TRACK_PEAK", GetTxxxContent("REPLAYGAIN_TRACK_PEAK", audioFile));
                }
            }

            // Old fields are cleared before the ID3v2 mapping, so the mapping's values are what
            // remain for those fields.
            vorbisTag.ClearOldFields();
            ValviDexHelpers.SetTagFieldsFromGetter(audioFile.Id3V2Tag, vorbisTag);

            if (source.ValviDexSettings is not null)
            {
                // Subtracks are cleared after the mapping, so ForceClearSubtracks wins over any
                // subtrack value the mapping set.
                if (source.ValviDexSettings.ForceClearSubtracks)
                {
                    vorbisTag.SetSubtracks(string.Empty);
                }
            }
            var updateTime = true;
            if (source.ValviDexSettings is not null)
            {
                updateTime = source.ValviDexSettings.UpdateFileTimeOnSave;
            }

            vorbisTag.VendorName = vendorName;

            // The padding, unknown block and raw start values come from the original file,
            // captured before the cache reload. ID3v1 presence and the FLAC writer itself come
            // from source, not from audioFile.
            source.FlacAudioFile.SaveTag(
                filename,
                vorbisTag,
                source.Id3V1Tag.Exists,
                hasPadding,
                hasUnknown,
                rawStart,
                howManyUnknown,
                updateTime,
                readOnlyAttribRemoved,
                source.Log);
        }

        public static void WriteId3TagsForAiffFileFromId3v2Cache(this IMAudioFile source, string filename, string cacheName)
        {
            // Log is null-checked, so a source without a logger still saves. The write is done by
            // the static AiffAudioFile.SaveTags with the file and cache paths.
            source.Log?.Debug("WriteId3TagsForAiffFileFromId3v2Cache: " + filename + ", c:" + cacheName);
            AiffAudioFile.SaveTags(filename, cacheName);
        }

        public static void WriteId3TagsForDsfFileFromId3v2Cache(this IMAudioFile source, string filename, string cacheName)
        {
            // Same as the AIFF writer, but the work is done by the static DsfAudioFile.SaveTags.
            source.Log?.Debug("WriteId3TagsForDsfFileFromId3v2Cache: " + filename + ", c:" + cacheName);
            DsfAudioFile.SaveTags(filename, cacheName);
        }

        /// <summary>
        ///         -- Byte values of Present Tags
        ///         -- Bit 0, Id3v1
        ///         -- Bit 1, Id3v2
        ///         -- Bit 2, Lyrics3
        ///         -- Bit 3, Ape
        ///         -- Bit 4, Vorbis
        ///         -- Bit 5, M4A
        ///         -- Bit 6, Wave
        ///         -- Bit 7, Wm
        /// </summary>
        public static byte PresentTagsAsByte(this IMAudioFile source)
        {
            // For FLAC and Ogg the result uses bit 0 for a Vorbis tag and bit 1 for ID3v2, so both
            // present gives 3. M4A and Wmv return only 1 or 0 for their single tag type. Every
            // other type falls through to the ID3v1, ID3v2, Lyrics3 and APE bits.
            var val = 0;
            switch (source.ActiveFileType)
            {
                case AudioFileTypes.Flac:
                    if (source.VorbisTag.Exists)
                    {
                        val = 1;
                    }
                    if (source.Id3V2Tag.Exists)
                    {
                        val += 2;
                    }

                    return (byte)val;

                case AudioFileTypes.Ogg:
                    if (source.VorbisTag.Exists)
                    {
                        val = 1;
                    }
                    if (source.Id3V2Tag.Exists)
                    {
                        val += 2;
                    }

                    return (byte)val;

                case AudioFileTypes.M4A:
                    return source.M4ATag.Exists ? (byte)1 : (byte)0;

                case AudioFileTypes.Wmv:
                    return source.WmaTag.Exists ? (byte)1 : (byte)0;
            }

            // For example, an MPEG file with ID3v2 and APE tags gives 2 + 8 = 10, and one with
            // ID3v1, ID3v2 and Lyrics3 gives 1 + 2 + 4 = 7.
            if (source.Id3V1Tag.Exists)
            {
                val++;
            }
            if (source.Id3V2Tag.Exists)
            {
                val += 2;
            }
            if (source.Lyrics3Tag.Exists)
            {
                val += 4;
            }
            if (source.APEv2Tag.Exists)
            {
                val += 8;
            }

            return (byte)val;
        }

        public static void WriteId3TagsForMpegFileFromId3v2Cache(
            this IMAudioFile source,
            string filename,
            string id3V2CacheName,
            string id3V1CacheName,
            string lyrics3CacheName,
            bool clearId3V1 = false)
        {
            // Each array stays null when there is no data for that tag, and the private writer
            // treats null as size 0.
            byte[] id3V2Data = null;
            byte[] id3V1Data = null;
            byte[] lyrics3Data;

            if (System.IO.File.Exists(id3V2CacheName))
            {
                // In compatible mode the cache file itself is reloaded, adjusted and saved back to
                // disk before its bytes are read, so the bytes written include the album-artist
                // adjustment.
                if (source.Id3V2Tag.TagModes.SaveInCompatibleID3v2Mode)
                {
                    var cacheFile = new IMAudioFile(source.Id3V2Tag.TagModes, source.ValviDexSettings, source.CustomFieldMapper);
                    cacheFile.LoadFile(id3V2CacheName);
                    cacheFile.Id3V2Tag.AdjustAlbumArtistForCompatibleMode();
                    cacheFile.SaveId3V2CacheAsFile(id3V2CacheName, true);
                }
                System.IO.FileStream id3V2Stream = new System.IO.FileStream(id3V2CacheName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                id3V2Data = new byte[id3V2Stream.Length];
                id3V2Stream.ReadExactly(id3V2Data, 0, id3V2Data.Length);
                id3V2Stream.Close();
            }
            else
            {
                // Without a cache, the file's existing ID3v2 tag is serialized from memory. In
                // compatible mode it is adjusted in place first, which changes source's own tag
                // object.
                if (source.Id3V2Tag.Exists)
                {
                    var ms = new System.IO.MemoryStream();
                    if (source.Id3V2Tag.TagModes.SaveInCompatibleID3v2Mode)
                    {
                        source.Id3V2Tag.AdjustAlbumArtistForCompatibleMode();
                    }
                    source.SaveId3V2Cache(ms);
                    ms.Position = 0;
                    id3V2Data = new byte[ms.Length];
                    ms.ReadExactly(id3V2Data, 0, id3V2Data.Length);
                    ms.Close();
                }
            }

            // Lyrics3 data comes only from a cache file. Without one it stays null, and a file
            // that already has a Lyrics3 tag is then rebuilt without it.
            lyrics3Data = null;
            if (System.IO.File.Exists(lyrics3CacheName))
            {
                System.IO.FileStream lyrics3Stream = new System.IO.FileStream(lyrics3CacheName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                lyrics3Data = new byte[lyrics3Stream.Length];
                lyrics3Stream.ReadExactly(lyrics3Data, 0, lyrics3Data.Length);
                lyrics3Stream.Close();
            }

            if (System.IO.File.Exists(id3V1CacheName))
            {
                System.IO.FileStream id3V1Stream = new System.IO.FileStream(id3V1CacheName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                id3V1Data = new byte[id3V1Stream.Length];
                id3V1Stream.ReadExactly(id3V1Data, 0, id3V1Data.Length);
                id3V1Stream.Close();
                // A cached ID3v1 tag judged empty is dropped, so its size is 0. That forces a
                // rebuild when the file currently has an ID3v1 tag.
                if (ValviDexHelpers.CheckEmptyId3V1Tag(id3V1Data))
                {
                    id3V1Data = null;
                }
            }
            else
            {
                if (source.Id3V1Tag.Exists)
                {
                    var ms = new System.IO.MemoryStream();
                    source.SaveId3V1Cache(ms);
                    ms.Position = 0;
                    id3V1Data = new byte[ms.Length];
                    ms.ReadExactly(id3V1Data, 0, id3V1Data.Length);
                    ms.Close();
                }
            }

            DoWriteId3TagsForMpegFileFromId3V2Cache(source, filename, id3V2Data, id3V1Data, lyrics3Data, clearId3V1);
        }

        /// <summary>
        /// Rebuilds buffer audio payloads up to this many bytes in memory. Larger payloads are
        /// streamed into a temporary file instead.
        /// </summary>
        private const int MAXIMUM_REBUILD_SIZE = 31457280; // 30 Mb

        private static void DoWriteId3TagsForMpegFileFromId3V2Cache(
            IMAudioFile source,
            string filename,
            byte[] id3V2Cache,
            byte[] id3V1Cache,
            byte[] lyrics3V2Cache,
            bool clearId3V1)
        {

            // A null cache counts as size 0 in every comparison below.
            var id3V2CacheSize = 0;
            if (id3V2Cache is not null)
            {
                id3V2CacheSize = id3V2Cache.Length;
            }
            var id3V1CacheSize = 0;
            if (id3V1Cache is not null)
            {
                id3V1CacheSize = id3V1Cache.Length;
            }
            var lyrics3CacheSize = 0;
            if (lyrics3V2Cache is not null)
            {
                lyrics3CacheSize = lyrics3V2Cache.Length;
            }

            var updateTime = true;
            if (source.ValviDexSettings is not null)
            {
                updateTime = source.ValviDexSettings.UpdateFileTimeOnSave;
            }

            var isReadOnly = ValviDexHelpers.FileIsReadOnly(filename);
            var readOnlyAttribRemoved = false;
            if (isReadOnly)
            {
                if (source.ValviDexSettings is not null)
                {
                    if (source.ValviDexSettings.OverrideReadOnlyAttributeOnSave)
                    {
                        readOnlyAttribRemoved = ValviDexHelpers.RemoveReadOnlyAttribute(filename);
                    }
                }
                if (!readOnlyAttribRemoved)
                {
                    throw new System.IO.IOException("File is read only");
                }
            }

            var rebuildFile = false;
            // Old sizes are taken from source, so source must describe the file as it is on disk
            // now, or the in-place patch writes at the wrong offsets.
            var oldId3V2Size = source.Id3V2Tag.Size;
            var oldLyrics3Size = source.Lyrics3Tag.Size;
            // A smaller ID3v2 cache fits into the old tag space, so the file is patched in place.
            // A larger one forces a rebuild; an equal one is patched in place too.
            if (id3V2CacheSize < oldId3V2Size)
            {
                rebuildFile = false;
            }
            else
            {
                if (oldId3V2Size != id3V2CacheSize)
                {
                    rebuildFile = true;
                }
            }
            if (!rebuildFile)
            {
                // An in-place write opens the file without truncating. An existing ID3v1 tag that
                // should go away, because its cache is empty or clearId3V1 is set, therefore
                // forces a rebuild.
                if (source.Id3V1Tag.Exists)
                {
                    if (id3V1CacheSize == 0 | clearId3V1)
                    {
                        rebuildFile = true;
                    }
                }
                // The same holds for a Lyrics3 tag that a smaller or absent Lyrics3 cache replaces,
                // whatever the ID3v2 cache's size.
                if (lyrics3CacheSize < oldLyrics3Size)
                {
                    rebuildFile = true;
                }
            }

            var oldCreated = System.IO.File.GetCreationTime(filename); //old creation date

            if (rebuildFile)
            {
                byte[] audioData = null;
                // A small payload is read into memory before the file is recreated with
                // FileMode.Create, which truncates it, so that read must come first. A large
                // payload is written to a temporary file and moved over the original at the end.
                var largeAudioDataFile = source.AudioDataSize > MAXIMUM_REBUILD_SIZE;
                var destFileName = filename;
                if (!largeAudioDataFile)
                {
                    //load audio payload directly into memory
                    var audioStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)
                    {
                        Position = source.AudioStartPosition
                    };
                    audioData = new byte[source.AudioDataSize];
                    audioStream.ReadExactly(audioData, 0, audioData.Length);
                    audioStream.Close();
                }
                else
                {
                    //prepare a alt filename
                    destFileName = System.IO.Path.GetTempFileName();
                }
                System.IO.FileStream outputStream = new System.IO.FileStream(destFileName, System.IO.FileMode.Create);

                //write ID3v2
                if (id3V2CacheSize > 0 && id3V2Cache is not null)
                {
                    // The header from the cache is grown by 2,048 bytes of padding, and the
                    // cache's first 10 bytes are patched to match. 2,048 zero bytes are written,
                    // then the cache over them from position 0. Audio starts at the updated
                    // SizeOnDisc, not at the cache's length.
                    var header = new Id3V2InternalHeader();
                    header.LoadFromBuffer(id3V2Cache);
                    var padding = new byte[2048];
                    header.UpdateHeaderSize(header.SizeOnDisc + 2048);
                    UpdateId3V2HeaderWithPaddingSize(id3V2Cache, header);
                    outputStream.Write(padding, 0, padding.Length);
                    outputStream.Position = 0;
                    outputStream.Write(id3V2Cache, 0, id3V2Cache.Length);
                    outputStream.Position = header.SizeOnDisc;
                }

                //write audio payload                
                if (largeAudioDataFile)
                {
                    //payload to large to load into memory copy it from originating file to destination file
                    var audioStream = new System.IO.FileStream(filename, System.IO.FileMode.Open)
                    {
                        Position = source.AudioStartPosition
                    };
                    ValviDexHelpers.CopyStream(audioStream, outputStream, source.AudioDataSize);
                    audioStream.Close();
                }
                else
                {
                    //payload small enough so it could load in memory already
                    outputStream.Write(audioData, 0, audioData.Length);
                }

                // In a rebuild the file's APE tag is kept but reduced to ReplayGain fields, unless
                // settings set DoNotClearApeTagsWhenSavingId3v2. Null settings also clear it,
                // because the pattern only matches a non-null object with that flag true.
                if (source.APEv2Tag.Exists)
                {
                    if (source.ValviDexSettings is not { DoNotClearApeTagsWhenSavingId3v2: true })
                    {
                        source.APEv2Tag.ClearAllExceptReplayGain();
                    }
                    source.APEv2Tag.SaveToStream(outputStream);
                }

                //write lyrics to new file
                if (lyrics3CacheSize > 0 && lyrics3V2Cache is not null)
                {
                    outputStream.Write(lyrics3V2Cache, 0, lyrics3V2Cache.Length);
                }

                //write id3v1 to new file
                if (id3V1CacheSize > 0 && id3V1Cache is not null && !clearId3V1)
                {
                    outputStream.Write(id3V1Cache, 0, id3V1Cache.Length);
                }
                outputStream.Close();
                //replace old file with new one
                if (largeAudioDataFile)
                {
                    System.IO.File.Delete(filename);
                    System.IO.File.Move(destFileName, filename);
                }
            }
            else
            {
                //rewrite metadata in place, leaving audio payload unaltered
                var outputStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);

                //update ID3v2
                if (id3V2CacheSize > 0 && id3V2Cache is not null)
                {
                    //fill up old id3v2 space with null bytes
                    var inBetweenPadding = new byte[oldId3V2Size];
                    // The whole old tag area from offset 0 is zeroed, then the cache is written at
                    // the start. The header is set to the old size minus the 10-byte ID3v2 header.
                    // For example, an old tag of 4,096 and a cache of 3,000 give a declared size
                    // of 4,086, with bytes 3,000 to 4,095 left as zero padding.
                    outputStream.Write(inBetweenPadding, 0, inBetweenPadding.Length);
                    outputStream.Position = 0;

                    //write new id3v2 in place
                    var header = new Id3V2InternalHeader();
                    header.LoadFromBuffer(id3V2Cache);
                    header.UpdateHeaderSize((int)oldId3V2Size - 10);
                    UpdateId3V2HeaderWithPaddingSize(id3V2Cache, header);
                    outputStream.Write(id3V2Cache, 0, id3V2Cache.Length);
                }

                //update ape
                outputStream.Position = source.AudioEndPosition;
                if (source.APEv2Tag.Exists)
                {
                    source.APEv2Tag.SaveToStream(outputStream);
                }

                //update lyrics
                if (lyrics3CacheSize > 0 && lyrics3V2Cache is not null)
                {
                    outputStream.Write(lyrics3V2Cache, 0, lyrics3V2Cache.Length);
                }

                //update id3v1
                if (id3V1CacheSize > 0 && id3V1Cache is not null)
                {
                    outputStream.Write(id3V1Cache, 0, id3V1Cache.Length);
                }
                outputStream.Close();
            }
            // The creation time captured before writing is restored in both the rebuild and
            // in-place paths when file times must not change.
            if (!updateTime)
            {
                System.IO.File.SetCreationTime(filename, oldCreated);
            }
            if (readOnlyAttribRemoved)
            {
                ValviDexHelpers.AddReadOnlyAttribute(filename);
            }
        }

        /// <summary>
        /// The header is serialized to memory and its first 10 bytes are copied over the start of
        /// the cache array, changing the caller's array in place. ReadExactly throws if the header
        /// writes fewer than 10 bytes, and the cache must be at least 10 bytes long.
        /// </summary>
        private static void UpdateId3V2HeaderWithPaddingSize(byte[] id3V2Cache, Id3V2InternalHeader header)
        {
            using (var headerStream = new System.IO.MemoryStream())
            {
                header.SaveToStream(headerStream);
                var headerBytes = new byte[10];
                headerStream.Position = 0;
                headerStream.ReadExactly(headerBytes, 0, headerBytes.Length);
                for (var i = 0; i < headerBytes.Length; i++)
                {
                    id3V2Cache[i] = headerBytes[i];
                }
            }
        }
    }
}
